/*
 * Spawns copies of prefab here, parented under "Spawns", on a repeating timer, with a chance and a
 * cap that grow on every attempt, and points each copy toward ScoreManager.controller's side.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject prefab;
    public float spawnInterval;
    public float spawnChance;
    public float maxCount = 13;
    public float firstDelay = 1f;
    public double chanceGrowth;
    public float countGrowth;

    private Transform spawnsDir;

    private void Start()
    {
        InvokeRepeating("TryToSpawn", firstDelay, spawnInterval);
        spawnsDir = GameObject.Find("Spawns").transform;
    }

    private void TryToSpawn()
    {
        // Growth comes before the check, so even the first attempt uses spawnChance +
        // chanceGrowth.
        spawnChance += (float)chanceGrowth;
        maxCount += countGrowth;

        if (CountPrefabs() < maxCount && Random.Range(0f, 100f) < spawnChance)
        {
            Transform spawn = Instantiate(prefab).transform;
            spawn.position = transform.position;
            spawn.SetParent(spawnsDir);

            if (spawn.GetComponent<GoodGuyAI>() != null)
                spawn.GetComponent<GoodGuyAI>().direction = DirToVillian();
            else
                MovementCtrl.RotateObj(spawn, DirToVillian());
        }
    }

    public int CountPrefabs()
    {
        int count = 0;
        for (int i = 0; i < spawnsDir.childCount; i++)
        {
            // Instantiated copies are named like "Enemy(Clone)", so matching by substring counts
            // them.
            if (spawnsDir.GetChild(i).name.Contains(prefab.name))
                count++;
        }
        return count;
    }

    private int DirToVillian()
    {
        // +1 when the controller is to the right, -1 when to the left, and 1 at equal x.
        return (int)Mathf.Sign(ScoreManager.controller.transform.position.x - transform.position.x);
    }
}

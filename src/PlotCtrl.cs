/*
 * Tracks which story plots are unlocked and shows them as UI text. Unlocked indexes are kept in
 * PlayerPrefs under "plots" as a space-separated string. The static methods append to that string,
 * and SetPlots reads it back to show the matching plots entries by setting their Text alpha to 1.
 * The panel is shown by moving it to the origin and hidden by moving it 2000 units up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlotCtrl : MonoBehaviour
{
    public Transform[] plots;

    private void Start()
    {
        // Indexes 0 and 1 are always saved, and AddPlotIndex skips any that are already there.
        DisableAll();
        AddPlotIndex(0);
        AddPlotIndex(1);
    }

    public void SetPlots()
    {
        // Every append adds a leading space, so " 0 1" splits into "", "0" and "1", and the empty
        // piece is skipped below.
        var saved = PlayerPrefs.GetString("plots", string.Empty).Split(' ');
        GetComponent<RectTransform>().localPosition = Vector3.zero;
        DisableAll();

        foreach (var p in saved)
        {
            Debug.Log(p);
            if (p != string.Empty)
                EnablePlot(plots[int.Parse(p)]);
        }
    }

    public void EnableGivenPlots(System.Collections.Generic.List<int> indexes)
    {
        foreach (var p in indexes)
            EnablePlot(plots[p]);
    }

    public void EnablePlot(Transform plot)
    {
        var col = plot.GetComponent<Text>().color;
        col.a = 1f;
        plot.GetComponent<Text>().color = col;
    }

    public void DisableAll()
    {
        foreach (var plot in plots)
        {
            var col = plot.GetComponent<Text>().color;
            col.a = 0f;
            plot.GetComponent<Text>().color = col;
        }
    }

    public void GoBack()
    {
        GetComponent<RectTransform>().localPosition = Vector3.up * 2000;
    }

    public static void AddPlotIndex(int i)
    {
        var saved = PlayerPrefs.GetString("plots", string.Empty);
        // Substring test, so an index already in the string is not appended twice.
        if (!saved.Contains(i.ToString()))
        {
            saved += " " + i.ToString();
            PlayerPrefs.SetString("plots", saved);
            PlayerPrefs.Save();
        }
    }

    public static int AddRandomPlot()
    {
        var available = new System.Collections.Generic.List<int>();
        var saved = PlayerPrefs.GetString("plots", string.Empty);
        for (int p = 0; p < 6; p++)
        {
            if (!saved.Contains(p.ToString()))
                available.Add(p);
        }

        // -1 means all six indexes 0–5 are already saved.
        if (available.Count == 0) return -1;

        int rand = available[Random.Range(0, available.Count)];
        AddPlotIndex(rand);
        return rand;
    }
}

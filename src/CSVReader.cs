/*
 * Loads a text resource and stores each line split on every comma; quotes get no special handling,
 * and each call replaces the earlier rows.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CSVReader : MonoBehaviour
{
    public List<string[]> csvDatas = new List<string[]>();

    public void CSVRead(string FileName)
    {
        csvDatas.Clear();
        StringReader sr = new StringReader((Resources.Load(FileName) as TextAsset).text);
        while (sr.Peek() > -1)
        {
            string line = sr.ReadLine();
            csvDatas.Add(line.Split(','));
        }
    }
}

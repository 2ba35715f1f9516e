/*
 * Fills ExcelDataList in Awake from the exceldata text resource, one comma-separated row per line,
 * so any reader of the list must run after this Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExcelReader : MonoBehaviour
{
    public List<ExcelData> ExcelDataList = new List<ExcelData>();

    private void Awake()
    {
        TextAsset file = Resources.Load<TextAsset>("exceldata");

        var rows = file.text.Split('\n');
        for (int i = 0; i < rows.Length; i++)
        {
            var rowValue = rows[i].Split(',');
            // A row needs a non-empty second field. A field that fails to parse stays 0, so a
            // non-numeric row still adds a (0, 0) entry.
            if (rowValue.Length > 1 && rowValue[1] != String.Empty)
            {
                ExcelData data = new ExcelData();
                Int32.TryParse(rowValue[0], out data.StartLevel);
                Int32.TryParse(rowValue[1], out data.RingsCount);
                ExcelDataList.Add(data);
            }
        }
    }
}

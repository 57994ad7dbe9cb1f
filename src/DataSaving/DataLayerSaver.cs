/*
 * Saves a dictionary as JSON text in persistent storage: the data is wrapped in a
 * DataLayer.RawData, serialized with embedded type names and written to a file with a .txt
 * extension.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.Json;
using Formatting = PlayFab.Json.Formatting;

namespace DataSaving
{
    public class DataLayerSaver : IDataSaving
    {
        private const string _extention = ".txt";

        public DataLayerSaver()
        {
        }

        public void SaveData(string fileName, Dictionary<string, System.Object> dataToSave)
        {
            // ChangeExtension replaces any existing extension, so "progress.json" becomes
            // "progress.txt" and "progress" gains ".txt".
            fileName = System.IO.Path.ChangeExtension(fileName, _extention);

            string pathToJson  = FileUtilities.GetFullPathToPersistentStorage(fileName);
            DataLayer.RawData rd = new DataLayer.RawData();
            rd.OriginData = dataToSave;
            // TypeNameHandling.All writes a $type entry for each object so values can be read back
            // as their original types.
            string     jsonData        = JsonConvert.SerializeObject(rd, Formatting.None, new JsonSerializerSettings{TypeNameHandling = TypeNameHandling.All});
            Logger.Info.Log(this, $"#### Serialized Object: {jsonData}");
            Utilities.DataWriter.WriteTextInFile(jsonData, pathToJson);
        }
    }
}

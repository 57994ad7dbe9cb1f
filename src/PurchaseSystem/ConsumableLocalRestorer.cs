/*
 * Reads a list of strings saved as JSON under the persistent data "State" folder, and can empty
 * that file. The path is fixed in the constructor. Each read of RestoredProductsList deserializes
 * the file again, and a missing file, a thrown error or a null result all give a new empty list.
 * Reset truncates the file instead of deleting it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Core.Serialization;
using System;

namespace PurchaseSystem
{
  public class ConsumableLocalRestorer
  {
    private const string kStateFolder = "State";
    private const string kFileName = "consumableData.json";

    private string _filePath = string.Empty;

    public ConsumableLocalRestorer()
    {
      string stateFolderPath = Path.Combine(Application.persistentDataPath, kStateFolder);
      _filePath = Path.Combine(stateFolderPath, kFileName);
    }

    /// <summary>
    /// Return file content. If file not exist return empty list.
    /// </summary>
    public IList<string> RestoredProductsList
    {
      get
      {
        List<string> result = null;

        if (File.Exists(_filePath))
        {
          // Any deserialization error is logged as a warning and never rethrown, so callers always
          // get a list.
          try
          {
            result = Core.Serialization.Serialization.Serializer.DeSerializeFromFile<List<string>>(_filePath);
          }
          catch (Exception e)
          {
            Debug.LogWarning(e.Message);

            result = null;
          }
        }

        if (result == null)
        {
          result = new List<string>();
        }

        return result;
      }
    }

    public void Reset()
    {
      // An absent file is left alone, and the file is never created here.
      if (File.Exists(_filePath))
      {
        //clear file
        FileStream fileStream = File.Open(_filePath, FileMode.Open);
        fileStream.SetLength(0);
        fileStream.Close();
      }
    }
  }
}

/*
 * Wraps System.IO calls for file handling: DataWriter reads and writes whole text files, and
 * FileUtilities lists, tests, copies and deletes files and builds slash-separated paths under
 * Unity's persistent data folder. Listing helpers return bare file names rather than full paths,
 * and several return an empty result instead of throwing when a directory is absent. CombinePathes
 * is the path joiner the other helpers rely on.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Utilities
{
    public class DataWriter
    {
        /// <summary>
        /// Creates any missing parent directory before writing and replaces an existing file; the
        /// result is true whenever the write returns, since failures surface as exceptions.
        /// </summary>
        public static bool WriteTextInFile(string data, string path)
        {
            string directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, data);
            return true;
        }

        public static string ReadTextFromFile(string path)
        {
            string text = File.ReadAllText(path);
            return text;
        }
    }
}

public class FileUtilities
{
    public static string GetFullPathToPersistentStorage(string fileName)
    {
        string path = CombinePathes(UnityEngine.Application.persistentDataPath, fileName);

        return path;
    }

    /// <summary>
    /// The pattern is passed as a file search pattern, so a prefix match needs a trailing wildcard,
    /// e.g. "save*".
    /// </summary>
    public static List<string> GetAllFileNamesStartWithPattern(string directory, string pattern)
    {
        return IsDirectoryExist(directory) ? GetAllFileNamesFromDirectory(directory, pattern) : new List<string>();
    }

    public static List<string> GetAllFileNamesFromDirectory(string path)
    {
        return IsDirectoryExist(path) ? GetAllFileNamesFromDirectory(path, "*.*") : new List<string>();
    }
    /// <summary>
    /// Unlike the two wrappers above, this overload does not check that the directory exists, and
    /// it searches only the top level.
    /// </summary>
    public static List<string> GetAllFileNamesFromDirectory(string path, string fileExtension)
    {
        List<string> fileNames = new List<string>();

        var dirInfo = new DirectoryInfo(path);

        FileInfo[] fileInfos = dirInfo.GetFiles(fileExtension);

        foreach (var info in fileInfos)
        {
            fileNames.Add(info.Name);
        }

        return fileNames;
    }

    /// <summary>
    /// Compares names with exact, case-sensitive string equality against every file in the
    /// directory, so "Save.txt" does not match "save.txt"; a missing directory gives false.
    /// </summary>
    public static bool IsFileExist(string path, string fileName)
    {
        DirectoryInfo dirInfo = new DirectoryInfo(path);
        
        if(dirInfo.Exists)
        {
            var files = dirInfo.GetFiles("*.*");
            foreach (var file in files)
            {
                if (file.Name == fileName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool IsDirectoryExist(string path)
    {
        return Directory.Exists(path);
    }

    public static bool IsFileExist(string fullPath)
    {
        string directoryPath = Path.GetDirectoryName(fullPath);
        string fileName = Path.GetFileName(fullPath);

        return IsFileExist(directoryPath, fileName);
    }

    /// <summary>
    /// The target directory is created even when the source is missing; only top-level files are
    /// copied, and existing files of the same name are overwritten.
    /// </summary>
    public static void CopyAllFilesFromDirectories(string sourcePath, string targetPath)
    {
        if (!Directory.Exists(targetPath))
        {
            Directory.CreateDirectory(targetPath);
        }
        Logger.Info.Log(null, sourcePath + " " + targetPath);
        if (Directory.Exists(sourcePath))
        {
            var files = Directory.GetFiles(sourcePath);

            foreach (var file in files)
            {
                string fileName = Path.GetFileName(file);
                string destFile = CombinePathes(targetPath, fileName);
                File.Copy(file, destFile, true);
            }
        }
        else
        {
            Logger.Info.Log(null, "Source path does not exist!");
        }
    }

    public static string CombinePathes(string path1, string path2)
    {
        // A trailing backslash on path1 becomes a forward slash, so "data\" and "data" both join
        // with "x.txt" to give "data/x.txt"; path1 must be non-empty.
        if (path1[path1.Length - 1] == '\\')
        {
            char[] arr = path1.ToCharArray();
            arr[path1.Length - 1] = '/';
            path1 = new string(arr);
        }

        return (path1[path1.Length - 1] != '/') ? path1 + "/" + path2 : path1 + path2;
    }
    /// <summary>
    /// Folds the parts left to right through CombinePathes, so ("a", "b", "c") gives "a/b/c"; null
    /// or no parts give an empty string.
    /// </summary>
    public static string CompinePathes(params string[] paths)
    {
        if(paths != null && paths.Length > 0)
        {
            var result = paths[0];
            for (var i = 1; i < paths.Length; i++)
            {
                result = CombinePathes(result, paths[i]);
            }
            return result;
        }        
        return string.Empty;
    }

    public static List<string> GetFileNamesWithoutMetaFiles(List<string> fileNames)
    {
        var result = new List<string>();

        for (var i = 0; i < fileNames.Count; i++)
        {
            // Only the text after the last dot counts, so "icon.png.meta" is dropped while
            // "meta.png" is kept.
            var fileNameParts = fileNames[i].Split('.');
            if (fileNameParts[fileNameParts.Length - 1] != "meta")
            {
                result.Add(fileNames[i]);
            }
        }

        return result;
    }

    public static string RemoveExtension(string fileName)
    {
        return Path.GetFileNameWithoutExtension(fileName);
    }

    /// <summary>
    /// Empties the directory, deleting its files and every subdirectory recursively, but leaves the
    /// directory itself in place.
    /// </summary>
    public static void RemoveDirectory(string path)
    {
        if (IsDirectoryExist(path))
        {
            var directory = new DirectoryInfo(path);
            var files = directory.GetFiles();
            foreach (var file in files)
            {
                file.Delete();
            }

            var subDirectories = directory.GetDirectories();
            foreach(var subDir in subDirectories)
            {
                subDir.Delete(true);
            }
        }
    }
    public static void RemoveFile(string path)
    {
        File.Delete(path);
    }
}

/*
 * Binary-serializes objects to files under Application.persistentDataPath and reads them back.
 * Instead of throwing, the methods report failure as false or default(T).
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Object = UnityEngine.Object;


public class FileSerializer
{
	public static bool SerializeToFile(string filePath, object serializableObject)
	{
		var bf = new BinaryFormatter();
		filePath = Path.Combine(Application.persistentDataPath, filePath);
		// FileMode.Create truncates an existing file, so if Serialize fails the file is left empty
		// or partly written.
		FileStream file = File.Open(filePath, FileMode.Create);
		if (!file.CanWrite)
			return false;
		try
		{
			bf.Serialize(file, serializableObject);
		}
		catch
		{
			file.Close();
			return false;
		}
		file.Close();
		return true;
	}

	public static T DeserializeFromFile<T>(string filePath)
	{
		filePath = Path.Combine(Application.persistentDataPath, filePath);
		if (!File.Exists(filePath))
			return default(T);
		var bf = new BinaryFormatter();
		FileStream file = File.Open(filePath, FileMode.Open);
		if (!file.CanRead)
			return default(T);
		var result = default(T);
		try
		{
			// A corrupt file or a failed cast is swallowed by the catch, which leaves result at
			// default(T).
			result = (T)bf.Deserialize(file);
		}
		catch {}
		file.Close();
		return result;
	}
}

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Every GameSave the player has, kept as XML in one file under Application.persistentDataPath.
/// Each scene loads its own copy, so a change reaches the other scenes only after Save.
/// </summary>
[XmlRoot("GameSaves")]
public class GameSaveContainer
{
	private const string FileName = "GameSaves.xml";

	/// <summary>
	/// Index into Saves of the save in play.
	/// </summary>
	[XmlAttribute("active")]
	public int ActiveIndex;

	[XmlArray("Saves")]
	[XmlArrayItem("GameSave")]
	public List<GameSave> Saves = new List<GameSave>();

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FileName); }
	}

	/// <summary>
	/// Reads the saved file. With no file, or no save in it (a first start, or after DeleteSaves),
	/// the container gets a new "default" save in slot 0 as the active one, since callers use
	/// ActiveSave() straight away. That save is only written to disk by the next Save.
	/// </summary>
	public static GameSaveContainer Load()
	{
		GameSaveContainer container = null;

		if (File.Exists(FilePath))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(GameSaveContainer));
			try
			{
				using (FileStream stream = File.OpenRead(FilePath))
				{
					container = serializer.Deserialize(stream) as GameSaveContainer;
				}
			}
			catch (System.InvalidOperationException e)
			{
				// An unreadable file is left in place until the next Save overwrites it.
				Debug.Log("Could not read " + FilePath + ": " + e.Message);
			}
		}

		if (container == null)
		{
			container = new GameSaveContainer();
		}

		if (container.ActiveSave() == null)
		{
			container.AddNewGameSave("default", 0, true);
		}

		return container;
	}

	/// <summary>
	/// Returns null when there is no save at ActiveIndex.
	/// </summary>
	public GameSave ActiveSave()
	{
		if (ActiveIndex < 0 || ActiveIndex >= Saves.Count)
		{
			return null;
		}

		return Saves[ActiveIndex];
	}

	public void Save()
	{
		Directory.CreateDirectory(Application.persistentDataPath);

		XmlSerializer serializer = new XmlSerializer(typeof(GameSaveContainer));
		using (FileStream stream = File.Create(FilePath))
		{
			serializer.Serialize(stream, this);
		}
	}

	/// <summary>
	/// Starts a new game in the given slot: it replaces the save held there, or goes at the end
	/// when the slot is past the last save.
	/// </summary>
	public void AddNewGameSave(string name, int slot, bool makeActive)
	{
		GameSave save = new GameSave();
		save.Name = name;

		if (slot >= 0 && slot < Saves.Count)
		{
			Saves[slot] = save;
		}
		else
		{
			slot = Saves.Count;
			Saves.Add(save);
		}

		if (makeActive)
		{
			ActiveIndex = slot;
		}
	}

	/// <summary>
	/// Removes every save, here and on disk. The next Load starts afresh.
	/// </summary>
	public void DeleteSaves()
	{
		Saves.Clear();
		ActiveIndex = 0;

		if (File.Exists(FilePath))
		{
			File.Delete(FilePath);
		}
	}
}

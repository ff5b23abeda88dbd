/*
 * Keeps the list of save slots as XML in a file under Application.persistentDataPath, with slot
 * numbering held in PlayerPrefs. The constructor loads the list when the file exists. CreateSlot
 * and RemoveSlot change the in-memory list and then rewrite the whole file through SaveSlots.
 * PlayerPrefs holds a counter for slotNumber and flags for visible numbers 1 and 2.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class GameSlots
{
	[System.Serializable]
	public class GameSlot
	{
		public int slotNumber;
		public int visibleSlotNumber;
		public string createTime = string.Empty;
		public float modifyTime;
		public float playTime;
		public int coins;
	}

	public List<GameSlot> currentSlots = new List<GameSlot>();

	public GameSlots()
	{
		// If the file is missing, or reading or parsing it throws, currentSlots keeps its empty
		// initial list.
		if (File.Exists(Application.persistentDataPath + "/gameslots.mg"))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(List<GameSlot>));
			FileStream file = null;
			try
			{
				file = File.Open(Application.persistentDataPath + "/gameslots.mg", FileMode.Open);
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create(file, settings))
				{
					currentSlots = (List<GameSlot>)serializer.Deserialize(reader);
				}
				file.Close();
			}
			catch (Exception)
			{
				// Invalid file or data: create new
				return;
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
			}
		}
	}

	public List<GameSlot> GetSlots()
	{
		return currentSlots;
	}

	public int GetSlotsCounter()
	{
		if (PlayerPrefs.HasKey("gameslots_counter"))
		{
			return PlayerPrefs.GetInt("gameslots_counter");
		}
		else
		{
			PlayerPrefs.SetInt("gameslots_counter", 0);
			return 0;
		}
	}

	public GameSlot CreateSlot()
	{
		DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
		System.DateTime current = System.DateTime.Now;

		GameSlot slot = new GameSlot();
		slot.createTime = current.ToString("yyyy-MM-dd HH:mm");
		// slotNumber comes from the counter, which is never lowered: with the counter at 4 the new
		// slot gets 5 and the counter becomes 5, even if earlier slots were removed.
		slot.slotNumber = GetSlotsCounter() + 1;
		slot.coins = 10000;
		
		// visibleSlotNumber takes the lowest of 1 and 2 whose PlayerPrefs flag is unset; when both
		// are set it is 3, and no flag is recorded for it.
		if(!PlayerPrefs.HasKey("gameslots_num_1"))
		{
			PlayerPrefs.SetInt("gameslots_num_1", 1);
			slot.visibleSlotNumber = 1;
		}
		else if(!PlayerPrefs.HasKey("gameslots_num_2"))
		{
			PlayerPrefs.SetInt("gameslots_num_2", 1);
			slot.visibleSlotNumber = 2;
		}
		else
		{
			slot.visibleSlotNumber = 3;
		}
		PlayerPrefs.SetInt("gameslots_counter", slot.slotNumber);
		
		// The slot is added before saving, so if the save fails it remains in currentSlots while
		// null is returned.
		currentSlots.Add(slot);
		bool success = SaveSlots();
		if (!success)
		{
			return null;
		}
		
		return slot;
	}

	public void LoadSlot()
	{ 
	}

	public bool SaveSlots()
	{
		bool success = false;

		FileStream file = null;
		try
		{	
			XmlSerializer serializer = new XmlSerializer(typeof(List<GameSlot>));
			file = File.Create(Application.persistentDataPath + "/gameslots.mg");
			serializer.Serialize(file, currentSlots);
			file.Close();
			success = true;
		}
		catch (IOException)
		{

		}
		catch (Exception)
		{

		}
		finally
		{
			if (file != null)
			{
				file.Close();
			}
		}

		return success;
	}

	public void RemoveSlot(GameSlot slot)
	{
		// Deleting the flag lets CreateSlot hand out this visible number again.
		PlayerPrefs.DeleteKey("gameslots_num_"+slot.visibleSlotNumber.ToString());
		currentSlots.Remove(slot);
		SaveSlots();
	}

}

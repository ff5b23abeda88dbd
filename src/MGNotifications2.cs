/*
 * Keeps a short in-memory queue of player notifications behind a lazily created singleton. Sending
 * checks that the game is loaded and that the same type wasn't just sent, then trims the oldest
 * entry. It builds an MGNotification2 tied to the NotificationObject asset loaded for its type and
 * tells EventsManager to refresh its count. Readers get the queue through GetNotifications and
 * GetNotificationCount and can remove or deactivate entries. Each entry builds its own text, date
 * and icon from its asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class MGNotifications2
{
	public Queue<MGNotification2> queue = new Queue<MGNotification2>();
	List<NotificationObject> notificationObjList = new List<NotificationObject>();

	/// <summary>
	/// Combined with the check in SendNotification, one entry is dropped once the queue already
	/// holds six, so the queue never grows past six entries.
	/// </summary>
	private int maxQueueCount = 5;
	public float antiRepeatSecondsOffset = 10;

	private static MGNotifications2 _instance = null;

	public static MGNotifications2 GetInstance()
	{
		if (_instance == null)
		{
			_instance = new MGNotifications2();
		}
		return _instance;
	}

	public enum NotificationTypes{
		MATCHING_WALL_NOT_FOUND,
		TOO_HIGH_PREFAB_QUEUE,
		MOVE_VEHICLES,
		NO_PARKINGSPACE_IN_BASE,
		NO_PRODUCT_IN_NOT_CURRENT_VEHICLE,
		WRONG_PRODUCTS_FOR_TASK,
		CANT_SPAWN_PREFAB,
		NO_SEEDS,
		LOW_FUEL,
		GAMESAVED,
		CAR_PLUS,
		CARGO_NOT_TO_MOVE,
		CANT_CLOSE,
		NO_CARGO_SPACE,
		CEMENT_MIXER_NO_CONCRETE,
		CEMENT_MIXER_WRONG_PLEACE_FOR_CONCRETE,
		CRANE_CARGO_CONNECTED,
		CRANE_CARGO_DISCONNECTED,
		CRANE_CARGO_IS_READY_DISCONNECT,
		TRAILER_CONNECTED,
		TRAILER_DISCONNECTED,
		FLATBED_OPENED,
		FLATBED_CLOSED,
		EXCAVATOR_CARGO_FULL_END,
		FUNDATION_START,
		DIGGING_START,
		BUILDING_WALLS_START,
		BUILDING_ROOF_START,
		EXCAVATOR_TOOL_DISCONNETED,
		EXCAVATOR_WRONG_TOOL,
		EXCAVATOR_CARGO_FULL,
		CEMENT_MIXER_EXIT_SHOP_ACTIVE,
		CEMENT_MIXER_IN_SHOP_BUY_CONCRETE,
		CEMENT_MIXER_IN_SHOP_ACTIVE,
		CEMENT_MIXER_IN_SHOP_FULL,
		CEMENT_MIXER_IN_SHOP_START,
		CEMENT_MIXER_IN_SHOP_STOP,
		FLATBED_CANT_OPEN_AND_CLOSE,
		FORKLIFT_FULL,
		FORKLIFT_NOT_FULL,
		FORKLIFT_CANT_GO,
		FORKLIFT_CARGO_ISNT_SAFE,
		CARGO_TO_WALLS,
		CHANGE_VEHICLE,
		CRANE_TO_WORKING_MODE,
		CRANE_TO_MOVING_MODE,
		READY_TO_WORK,
		END_PHASE_REMOVE_VEHICLE,
		END_BUILDING_REMOVE_VEHICLE,
		BUY_MATERIALS,
		BUY_CONCRETE,
		CAR_RESTARTED,
		CAR_RESTARTED_ON_SITE,
		MATERIALS_WAS_BOUGHT,
		CONTRACT_WAS_STARTED,
		LOT_WAS_BOUGHT,
		BUILDING_WAS_STARTED,
		EXCAVATOR_TOOL_CONNETED,
		READY_TO_MOVE,
		CEMENT_POMP_CONECTED,
		CEMENT_POMP_DISCONECTED,
		CANT_DELIVER_PRODUCT_TO_CONSTR_SITE,
		CANT_SELL_PRODUCT,
		ACHIEVEMENT,
		EMPTY_SCOOP
	}


	public MGNotifications2()
	{
		// Loads every NotificationObject asset under a Resources folder named Notifications, once,
		// when the singleton is first created.
		notificationObjList = Resources.LoadAll("Notifications", typeof(NotificationObject)).Cast<NotificationObject>().ToList();
	}

	public void SendNotification(NotificationTypes type, object[] fillMsgText = null, string achievement = null)
	{
		if (GameController.getInstance().isGameLoaded)
		{
			if (CanSpawnNotification(type))
			{
				if (queue.Count > maxQueueCount)
					queue.Dequeue();

				MGNotification2 notification = new MGNotification2();
				notification.isActive = true;
				notification.notificationType = type;
				notification.fillMsgText = fillMsgText;
				notification.achievement = achievement;

				notification.notificationObject = GetNotificationObject(type);

				notification.date = DateTime.Now;

				queue.Enqueue(notification);
				if (EventsManager.GetInstance() != null)
				{
					EventsManager.GetInstance().UpdateNotificationCount();
				}
			}
		}
	}

	bool Exists(NotificationTypes type)
	{
		foreach (MGNotification2 notifi in queue)
		{
		}
		return false;
	}

	/// <summary>
	/// Blocks a type only while a queued entry of that same type, whose asset is marked
	/// isTimeBlockable, is younger than antiRepeatSecondsOffset. With 10 seconds, a repeat 5
	/// seconds after the first is refused and one 11 seconds after is let through. Entries already
	/// dequeued no longer block anything.
	/// </summary>
	bool CanSpawnNotification(NotificationTypes type)
	{
		foreach (MGNotification2 notification in queue)
		{
			if (notification.notificationObject != null && notification.notificationObject.isTimeBlockable)
			{
				if (notification.notificationType == type)
				{
					DateTime date = notification.date.AddSeconds(antiRepeatSecondsOffset);
					if (date.CompareTo(DateTime.Now) > 0)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the first asset for the type in load order, or null when there is none, which makes
	/// GetText return Undefined and GetIcon return null.
	/// </summary>
	public NotificationObject GetNotificationObject(NotificationTypes type)
	{
		foreach(NotificationObject obj in notificationObjList)
		{
			if (obj.notificationType == type)
			{
				return obj;
			}
		}

		return null;

	}

	public MGNotification2[] GetNotifications()
	{
		return queue.ToArray();
	}

	/// <summary>
	/// Counts only entries not yet deactivated, so the result can be lower than the queue length.
	/// </summary>
	public int GetNotificationCount()
	{
		int count = 0;
		foreach (MGNotification2 notif in queue)
		{
			if (notif.isActive)
				count++;
		}
		return count;
	}

	public void ClearNotifications()
	{
		queue=new Queue<MGNotification2>();
	}

	/// <summary>
	/// Rebuilds the queue in its original order, leaving out every entry that is the same object as
	/// notification.
	/// </summary>
	public void RemoveNotofication(MGNotification2 notification)
	{
		Queue<MGNotification2> tmp=new Queue<MGNotification2>();
		int count = queue.Count;
		for (int i = 0; i < count; i++)
		{
			MGNotification2 notf=queue.Dequeue();
			if (notification != notf)
			{
				tmp.Enqueue(notf);
			}
		}
		queue = tmp;
	}

	public class MGNotification2
	{
		public NotificationTypes notificationType;
		public NotificationObject notificationObject;
		public object achievement;
		public DateTime date;

		public object[] fillMsgText;
		public bool isActive = true;

		public MGNotification2()
		{

		}

		/// <summary>
		/// Replaces the &lt;ACHIEVEMENT&gt; tag with the upper-cased achievement first, then fills
		/// {0}-style placeholders from fillMsgText, so Got {0} coins with { 5 } becomes Got 5
		/// coins.
		/// </summary>
		public string GetText()
		{

			if (notificationObject != null)
			{
				string text = notificationObject.text;

				if (achievement != null)
				{
					text = text.Replace("<ACHIEVEMENT>", achievement.ToString().ToUpper());
				}

				if (fillMsgText != null)
				{
					if (fillMsgText.Length > 0)
					{
						text = string.Format(text, fillMsgText);
					}
				}
				return text;
			}
			else { 
				return "Undefined";
			}
		}

		public string GetDate()
		{
			// Uses the current culture's short date and short time patterns.
			return date.ToShortDateString() + " " + date.ToShortTimeString();
		}

		public Sprite GetIcon()
		{
			return notificationObject != null ? notificationObject.icon : null;
		}

		public void Deactivate()
		{
			isActive = false;
		}
	}
}

// The game's notice asset (Resources "Notifications"): text and icon for one MGNotifications2 type.
using UnityEngine;

public class NotificationObject : ScriptableObject
{
	public MGNotifications2.NotificationTypes notificationType;
	/// <summary>
	/// When set, a repeat of this type is refused for a while (MGNotifications2.antiRepeatSecondsOffset).
	/// </summary>
	public bool isTimeBlockable;
	/// <summary>
	/// Format string; "&lt;ACHIEVEMENT&gt;" is replaced by the achievement name.
	/// </summary>
	[Multiline]
	public string text = string.Empty;
	public Sprite icon;
}

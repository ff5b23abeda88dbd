using System.Linq;
using UnityEngine;
using Xunit;

public class SiteWorkTests
{
	static MGNotifications2 Notices { get { return MGNotifications2.GetInstance(); } }

	[Fact]
	public void NoticesAreDroppedBeforeGameLoadedKeptSixAndARepeatIsRefusedForTenSeconds()
	{
		using (var game = new Game())
		{
			Notices.ClearNotifications();
			Notices.SendNotification(MGNotifications2.NotificationTypes.LOT_WAS_BOUGHT);
			Assert.Equal(0, Notices.GetNotificationCount());

			game.EnterWithNewProfile("Noticers");
			Notices.ClearNotifications();
			for (int i = 0; i < 8; i++)
				Notices.SendNotification(MGNotifications2.NotificationTypes.ACHIEVEMENT, null, "award " + i);
			Notices.SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
			var kept = Notices.GetNotifications().Select(n => n.GetText()).ToArray();
			Assert.Equal(6, kept.Length);
			Assert.Equal("Achievement unlocked: AWARD 3", kept[0]);
			Assert.Equal("The flatbed can't be closed now.", kept[5]);

			Notices.SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
			Assert.Single(Notices.GetNotifications(), n => n.notificationType == MGNotifications2.NotificationTypes.CANT_CLOSE);
			Notices.GetNotifications().Last().date = Notices.GetNotifications().Last().date.AddSeconds(-11);
			Notices.SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
			Assert.Equal(2, Notices.GetNotifications().Count(n => n.notificationType == MGNotifications2.NotificationTypes.CANT_CLOSE));

			string pause = game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications");
			Assert.Contains("AWARD 7", pause);
			Assert.DoesNotContain("AWARD 3", pause);
			Assert.Empty(Engine.Exceptions);
		}
	}
}

// Stand-in for Unity UI Extensions' HorizontalScrollSnap: pages a horizontal ScrollRect, one child of its content per screen.
namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ScrollRect))]
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public int StartingScreen = 0;

		/// <summary>The page shown; kept in a serialized field so a clone shows the same page.</summary>
		[SerializeField] int m_CurrentScreen;

		ScrollRect m_ScrollRect;
		float m_LastX = float.NaN;

		void Start()
		{
			GoToScreen(StartingScreen);
		}

		ScrollRect Scroll
		{
			get
			{
				if (m_ScrollRect == null)
					m_ScrollRect = GetComponent<ScrollRect>();
				return m_ScrollRect;
			}
		}

		/// <summary>The number of screens: the children of the ScrollRect's content, 0 when there is no content.</summary>
		int ScreenCount
		{
			get { return Scroll != null && Scroll.content != null ? Scroll.content.childCount : 0; }
		}

		/// <summary>The index of the screen shown, from 0.</summary>
		public int CurrentScreen()
		{
			FollowScroll();
			return m_CurrentScreen;
		}

		public void GoToScreen(int screenIndex)
		{
			int count = ScreenCount;
			m_CurrentScreen = count > 0 ? Mathf.Clamp(screenIndex, 0, count - 1) : Mathf.Max(0, screenIndex);
			if (Scroll != null && count > 1)
			{
				Vector2 pos = Scroll.normalizedPosition;
				Scroll.normalizedPosition = new Vector2((float)m_CurrentScreen / (count - 1), pos.y);
			}
			if (Scroll != null)
				m_LastX = Scroll.normalizedPosition.x;
		}

		public void NextScreen()
		{
			FollowScroll();
			GoToScreen(m_CurrentScreen + 1);
		}

		public void PreviousScreen()
		{
			FollowScroll();
			GoToScreen(m_CurrentScreen - 1);
		}

		void Update()
		{
			FollowScroll();
		}

		/// <summary>When something else moved the ScrollRect (a drag, a tweener), the screen nearest its position becomes current.</summary>
		void FollowScroll()
		{
			if (Scroll == null)
				return;
			float x = Scroll.normalizedPosition.x;
			if (x == m_LastX)
				return;
			m_LastX = x;
			int count = ScreenCount;
			if (count > 1)
				m_CurrentScreen = Mathf.Clamp(Mathf.RoundToInt(x * (count - 1)), 0, count - 1);
		}
	}
}

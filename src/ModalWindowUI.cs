// The game's modal info window: a header, a description and its buttons.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalWindowUI : MonoBehaviour
{
	/// <summary>
	/// Pairs a button with the label that shows its text.
	/// </summary>
	[Serializable]
	public class ButtonData
	{
		public Button button;
		public Text label;
	}

	public Text header;
	public Text description;
	public List<ButtonData> buttons = new List<ButtonData>();

	/// <summary>
	/// These serialized backing fields keep the text even when header or description is not
	/// assigned.
	/// </summary>
	[SerializeField]
	private string m_headerText = string.Empty;
	[SerializeField]
	private string m_descriptionText = string.Empty;

	public string headerText
	{
		get { return m_headerText; }
		// Stores the value, then copies it to header only when that Text is assigned; the getter
		// returns the stored copy.
		set
		{
			m_headerText = value;
			if (header != null)
				header.text = value;
		}
	}

	public string descriptionText
	{
		get { return m_descriptionText; }
		set
		{
			m_descriptionText = value;
			if (description != null)
				description.text = value;
		}
	}
}

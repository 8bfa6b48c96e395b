using System;

namespace DeltaDNA {
	/// <summary>
	/// Carried by IPopup.Dismiss and IPopup.Action: which popup, the action type and its value.
	/// </summary>
	public class PopupEventArgs : EventArgs
	{
		public PopupEventArgs(string id, string type, string value = null)
		{
			ID = id;
			ActionType = type;
			ActionValue = value;
		}

		public string ID { get; set; }
		public string ActionType { get; set; }
		public string ActionValue { get; set; }
	}
}

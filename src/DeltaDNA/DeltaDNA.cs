/*
 * Declares the callback shape for engage responses and the contract for a popup. The popup is
 * prepared from a configuration dictionary, then shown and closed, and it reports lifecycle,
 * dismiss and action events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using draterex.input;

namespace DeltaDNA {
	public delegate void EngageResponse(string response, int statusCode, string error);

	public interface IPopup
	{
        event EventHandler BeforePrepare;
        event EventHandler AfterPrepare;
        event EventHandler BeforeShow;
        event EventHandler BeforeClose;
        event EventHandler AfterClose;
        event EventHandler<PopupEventArgs> Dismiss;
        event EventHandler<PopupEventArgs> Action;

        void Prepare(Dictionary<string, object> configuration);
		void Show();
        void Close();

		void OnDismiss(PopupEventArgs eventArgs);
		void OnAction(PopupEventArgs eventArgs);
	}
}

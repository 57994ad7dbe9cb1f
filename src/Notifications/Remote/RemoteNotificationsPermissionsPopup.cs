/*
 * Permission popup component loaded from a Resources prefab and placed under the UI canvas. Show
 * stores the allow and later callbacks on the new instance. Each button runs its callback, if set,
 * and then schedules the popup's destruction one second later.
 */
using System;
using UnityEngine;

using Core;
using IXRIRA.UI;

namespace Notifications.Remote
{
	public class RemoteNotificationsPermissionsPopup : MonoBehaviour
	{
		private static readonly string prefabName = "RemoteNotificationsPermissionPopup";
		
		private Action allowHandler;
		private Action laterHandler;
		
		
		public void setupHandlers (Action allowHandler, Action laterHandler) {
			this.allowHandler = allowHandler;
			this.laterHandler = laterHandler;
		}
		
		public void OnAllowButtonClicked () {
			if (null != allowHandler) {
				allowHandler ();
			}
			
			DismissPopup ();
		}
		
		public void OnLaterButtonClicked () {
			if (null != laterHandler) {
				laterHandler ();
			}
			
			DismissPopup ();
		}
		
		private void DismissPopup () {
			// Destruction is delayed by one second rather than immediate.
			Destroy (gameObject, 1f);
		}
		
		public static void Show(Action allowHandler, Action laterHandler)
		{
			GameObject popup = Instantiate(Resources.Load(prefabName, typeof(GameObject))) as GameObject;
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position under the canvas.
			popup.transform.SetParent(UIRoot.CanvasTransform, false);
			RemoteNotificationsPermissionsPopup popupComp = popup.GetComponent<RemoteNotificationsPermissionsPopup>();
			popupComp.setupHandlers(allowHandler, laterHandler);
		}
	}
}

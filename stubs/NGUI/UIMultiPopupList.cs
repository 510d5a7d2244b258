// Stand-in for NGUI's UIMultiPopupList (the UI library is not available here): no drawn list, only
// the items, the open state and the selection. A changed selection is sent as functionName(string)
// to eventReceiver, as NGUI's popup lists do.
using System.Collections.Generic;
using UnityEngine;

public class UIMultiPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string mSelectedItem;
	bool mIsOpen;

	public bool isOpen { get { return mIsOpen; } }

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Open()
	{
		mIsOpen = true;
	}

	public void Close()
	{
		mIsOpen = false;
	}
}

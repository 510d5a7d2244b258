// Stand-in for NGUI's UIMultiPopupList (the UI library is not available here): no drawn list, only
// the items, the open state and the selection. A click opens the list; while open, each item is a child
// object named after it, and a click on one selects it. A changed selection is sent as
// functionName(string) to eventReceiver, as NGUI's popup lists do.
using System.Collections.Generic;
using UnityEngine;

public class UIMultiPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string mSelectedItem;
	bool mIsOpen;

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

	void OnClick()
	{
		if (!mIsOpen) Open();
	}

	public void Open()
	{
		mIsOpen = true;
		foreach (string item in items)
		{
			var label = new GameObject(item);
			label.transform.parent = transform;
			label.AddComponent<UIMultiPopupListItem>().list = this;
		}
	}

	public void Close()
	{
		mIsOpen = false;
		foreach (var label in GetComponentsInChildren<UIMultiPopupListItem>()) Destroy(label.gameObject);
	}
}

/// <summary>One item of an open list: a click selects it.</summary>
public class UIMultiPopupListItem : MonoBehaviour
{
	public UIMultiPopupList list;

	void OnClick() { list.selection = name; }
}

// Stand-in for the Facebook plugin's FacebookManager (the sign-in service is not rebuilt here): the
// static events the game subscribes to. The stand-in's answers reach them on a later frame, as the
// device's would, so the caller's own lines after a request have run first.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	public static event Action loginSucceededEvent;
	// Never raised: sign-in here always succeeds.
	public static event Action<string> loginFailedEvent;
	public static event Action loggedOutEvent;
	public static event Action<DateTime> accessTokenExtendedEvent;
	// Never raised: dialogs complete through dialogCompletedWithUrlEvent.
	public static event Action dialogCompletedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action dialogDidNotCompleteEvent;
	public static event Action<string> dialogFailedEvent;

	private static FacebookManager s_instance;
	private static List<Action> s_answers = new List<Action>();

	internal static void later(Action answer)
	{
		if (s_instance == null)
		{
			GameObject manager = new GameObject("FacebookManager");
			DontDestroyOnLoad(manager);
			s_instance = manager.AddComponent<FacebookManager>();
		}
		s_answers.Add(answer);
	}

	private void Update()
	{
		List<Action> due = new List<Action>(s_answers);
		s_answers.Clear();
		foreach (Action answer in due)
			answer();
	}

	internal static void raise_login_succeeded()
	{
		later(delegate { if (loginSucceededEvent != null) loginSucceededEvent(); });
	}

	internal static void raise_logged_out()
	{
		later(delegate { if (loggedOutEvent != null) loggedOutEvent(); });
	}

	internal static void raise_access_token_extended(DateTime expiry)
	{
		later(delegate { if (accessTokenExtendedEvent != null) accessTokenExtendedEvent(expiry); });
	}

	internal static void raise_dialog_completed_with_url(string url)
	{
		later(delegate { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); });
	}
}

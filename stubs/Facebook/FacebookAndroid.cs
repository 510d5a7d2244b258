// Stand-in for the Facebook plugin's FacebookAndroid (the sign-in and social graph service is not
// rebuilt here). It holds a small local graph: the signed-in user, friends, app requests and
// scores. Sign-in always succeeds; dialogs complete with a new request or post id; graph paths are
// answered from the graph as Hashtable/ArrayList.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FacebookAndroid
{
	// The JSON file a run's graph is read from, with string ids:
	// {"me": {"id", "name"}, "friends": [{"id", "name", "installed"}],
	//  "apprequests": [{"id", "from": {"id", "name"}, "data", "message"}],
	//  "scores": [{"user": {"id", "name"}, "score"}]}
	// A missing file gives a user "me" with no friends.
	public static string graph_path = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH");
	// The graph in that shape, read from graph_path on first use; a test may set it itself.
	public static Hashtable graph;

	private static bool s_session_valid;
	private static int s_last_id;

	public static void init(string appId)
	{
	}

	public static bool isSessionValid()
	{
		return s_session_valid;
	}

	public static void extendAccessToken()
	{
		if (s_session_valid)
			FacebookManager.raise_access_token_extended(DateTime.Now.AddDays(60));
	}

	public static void loginWithSingleSignOn(string[] permissions)
	{
		s_session_valid = true;
		Debug.Log("Facebook: logged in as " + get_graph_table("me")["name"]);
		FacebookManager.raise_login_succeeded();
	}

	public static void logout()
	{
		s_session_valid = false;
		Debug.Log("Facebook: logged out");
		FacebookManager.raise_logged_out();
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		string id = (++s_last_id).ToString();
		string url = (dialogType == "apprequests") ? "fbconnect://success?request=" + id : "fbconnect://success?post_id=" + get_graph_table("me")["id"] + "_" + id;
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		Debug.Log("Facebook: dialog " + dialogType + " {" + string.Join(", ", pairs.ToArray()) + "} -> " + url);
		FacebookManager.raise_dialog_completed_with_url(url);
	}

	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
	{
		FacebookManager.later(delegate {
			object result;
			string error = answer(graphPath, httpMethod, parameters, out result);
			if (error != null)
				Debug.Log("Facebook: " + error);
		});
	}

	// Answers one graph request from the local graph; returns the error, or null and the result.
	internal static string answer(string path, string method, IDictionary parameters, out object result)
	{
		string me_id = get_graph_table("me")["id"].ToString();
		string[] parts = path.Trim('/').Split('/');
		result = null;
		if (method == "GET" && path.Trim('/') == "me")
		{
			result = get_graph_table("me").Clone();
		}
		else if (method == "GET" && path.Trim('/') == "me/friends")
		{
			string fields = (parameters != null && parameters.Contains("fields")) ? parameters["fields"].ToString() : "name";
			ArrayList friends = new ArrayList();
			foreach (Hashtable friend in get_graph_list("friends"))
			{
				Hashtable row = new Hashtable();
				row["id"] = friend["id"];
				foreach (string field in fields.Split(','))
				{
					if (friend.ContainsKey(field))
						row[field] = friend[field];
				}
				friends.Add(row);
			}
			result = data(friends);
		}
		else if (method == "GET" && path.Trim('/') == "me/apprequests")
		{
			result = data(new ArrayList(get_graph_list("apprequests")));
		}
		else if (method == "GET" && parts.Length == 2 && parts[1] == "scores")
		{
			result = data(new ArrayList(get_graph_list("scores")));
		}
		else if (method == "DELETE" && path.Trim('/') == "me/scores")
		{
			remove_all(get_graph_list("scores"), delegate(Hashtable score) { return me_id.Equals(((Hashtable)score["user"])["id"]); });
			result = true;
		}
		else if (method == "DELETE" && parts.Length == 1)
		{
			remove_all(get_graph_list("apprequests"), delegate(Hashtable request) { return parts[0].Equals(request["id"]); });
			result = true;
		}
		else if (method == "POST")
		{
			Hashtable posted = new Hashtable();
			posted["id"] = (++s_last_id).ToString();
			result = posted;
		}
		else
		{
			return "unknown graph request " + method + " " + path;
		}
		Debug.Log("Facebook: " + method + " " + path);
		return null;
	}

	private static Hashtable data(ArrayList items)
	{
		Hashtable table = new Hashtable();
		table["data"] = items;
		return table;
	}

	private static void remove_all(ArrayList list, Predicate<Hashtable> match)
	{
		for (int i = list.Count - 1; i >= 0; --i)
		{
			if (match((Hashtable)list[i]))
				list.RemoveAt(i);
		}
	}

	private static Hashtable get_graph_table(string key)
	{
		load_graph();
		return (Hashtable)graph[key];
	}

	private static ArrayList get_graph_list(string key)
	{
		load_graph();
		return (ArrayList)graph[key];
	}

	private static void load_graph()
	{
		if (graph == null && !string.IsNullOrEmpty(graph_path) && File.Exists(graph_path))
			graph = MiniJSON.jsonDecode(File.ReadAllText(graph_path)) as Hashtable;
		if (graph == null)
			graph = new Hashtable();
		if (!(graph["me"] is Hashtable))
		{
			Hashtable me = new Hashtable();
			me["id"] = "me";
			me["name"] = "me";
			graph["me"] = me;
		}
		foreach (string key in new string[] { "friends", "apprequests", "scores" })
		{
			if (!(graph[key] is ArrayList))
				graph[key] = new ArrayList();
		}
	}
}

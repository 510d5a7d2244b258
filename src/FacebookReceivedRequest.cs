/*
 * Turns one incoming Facebook request, given as a parsed Hashtable, into flat string fields. The
 * constructor copies each known key only when the key is present and its value is a string. It
 * reads the sender's id and name from the nested "from" table and the sending application's id
 * from the nested "application" table.
 */
using System.Collections;

public class FacebookReceivedRequest
{
	/// <summary>
	/// Every field starts as an empty string, so a missing or wrongly typed value leaves empty text
	/// instead of null.
	/// </summary>
	public string request_id = string.Empty;
	public string message = string.Empty;
	public string creation_time = string.Empty;
	public string facebook_request_type = string.Empty;
	public string message_data = string.Empty;
	
	public string sender_id = string.Empty;
	public string sender_name = string.Empty;
	
	public string from_app_id = string.Empty;
	
	//The incoming Facebook request
	//This data structure is a hashtable that some fields that we have given a key
	//for to specify how they are read.
	//Initialized the corresponding fields by reading the hashtable
	public FacebookReceivedRequest(object request_data)
	{
		// Any input that is not a Hashtable, null included, produces an object with every field
		// empty.
		if(request_data is Hashtable == false){
			return;
		}
		
		Hashtable request_data_hashtable = (Hashtable)request_data;
		
		// A value that is not a string, such as a number, is skipped rather than cast, so none of
		// these casts can throw.
		if(request_data_hashtable.ContainsKey("id") == true && request_data_hashtable["id"] is string){
			request_id = (string)request_data_hashtable["id"];
		}
		if(request_data_hashtable.ContainsKey("message") == true && request_data_hashtable["message"] is string){
			message = (string)request_data_hashtable["message"];
		}
		if(request_data_hashtable.ContainsKey("created_time") == true && request_data_hashtable["created_time"] is string){
			creation_time = (string)request_data_hashtable["created_time"];
		}
		if(request_data_hashtable.ContainsKey("type") == true && request_data_hashtable["type"] is string){
			facebook_request_type = (string)request_data_hashtable["type"];
		}
		if(request_data_hashtable.ContainsKey("data") == true && request_data_hashtable["data"] is string){
			message_data = (string)request_data_hashtable["data"];
		}
		
		// "from" must itself be a Hashtable; its "id" and "name" entries fill sender_id and
		// sender_name under the same rule of present and holding a string.
		if(request_data_hashtable.ContainsKey("from") == true && request_data_hashtable["from"] is Hashtable){
			Hashtable from_hashtable = (Hashtable)request_data_hashtable["from"];
			
			if(from_hashtable.ContainsKey("id") == true && from_hashtable["id"] is string){
				sender_id = (string)from_hashtable["id"];
			}
			if(from_hashtable.ContainsKey("name") == true && from_hashtable["name"] is string){
				sender_name = (string)from_hashtable["name"];
			}
		}
		
		if(request_data_hashtable.ContainsKey("application") == true && request_data_hashtable["application"] is Hashtable){
			
			Hashtable application_hashtable = (Hashtable)request_data_hashtable["application"];
		
			if(application_hashtable.ContainsKey("id") == true && application_hashtable["id"] is string){
				from_app_id = (string)application_hashtable["id"];
			}
		}
	}
}

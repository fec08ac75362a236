// Stand-in for the AppsFlyer analytics SDK's AFInAppEvents: the names of the event values the game
// reports (the keys of one dictionary, so each is distinct). Nothing is recorded.
public class AFInAppEvents
{
	public const string EVENT_PARAM_CONTENT_ID = "af_content_id";
	public const string EVENT_PARAM_CONTENT_TYPE = "af_content_type";
	public const string EVENT_PARAM_REVENUE = "af_revenue";
	public const string EVENT_PARAM_CURRENCY = "af_currency";
}

/*
 * Builds the server endpoint URLs the client posts to, all under Static.serverUrl. The readonly
 * fields are computed once, when the class is initialized, so they keep the server URL of that
 * moment. USER_DATA and the four methods concatenate on every call, so they pick up the current
 * Static.serverUrl and Static.walletAddress.
 */
using UnityEngine;

public static class API
{

    public static readonly string SIGNIN = Static.serverUrl + "/app/signin";

    public static readonly string CREATE_WALLET = Static.serverUrl + "/app/register/createWallet";
    public static readonly string CREATE_USER = Static.serverUrl + "/app/register/createUser";

    private static readonly string REGISTER = Static.serverUrl + "/app/register/";

    /// <summary>
    /// Logs the target with spaced separators, but returns the unspaced path, serverUrl + "/app/" +
    /// walletAddress.
    /// </summary>
    public static string USER_DATA
    {
        get
        {
            Debug.Log("User Data Req: " + Static.serverUrl + " / app / " + Static.walletAddress);
            return Static.serverUrl + "/app/" + Static.walletAddress;
        }
    }


    public static readonly string MARKET_ALL_ITMES = Static.serverUrl + "/app/bidding/getallItems";
    public static readonly string MARKET_SELL = Static.serverUrl + "/app/bidding/sellitem";
    public static readonly string MARKET_BUY = Static.serverUrl + "/app/bidding/buyitem";
    public static readonly string REPLENSISH = Static.serverUrl + "/app/replenish";

    public static readonly string FIND_USER = Static.serverUrl + "/app/noti/findUser";

    public static readonly string FORGOT_PASSWORD = Static.serverUrl + "/app/register/";
    public static readonly string RESET_PASSWORD = Static.serverUrl + "/app/register/reset";
	public static readonly string UPDATE_CARD_DEBT = Static.serverUrl + "/app/update-card-debt";
	/// <summary>
	/// These four methods append their argument, or the wallet address, to the register path; a
	/// null argument gives the bare path, since concatenation treats null as empty.
	/// </summary>
	public static string CardsAndStars() {
		return REGISTER + Static.walletAddress;
	}
    public static string ForgotUser(string username)
    {
        return REGISTER + username;
    }
    public static string Show(string show)
    {
        return REGISTER + show;
    }
    public static string Reset(string reset)
    {
        return REGISTER + reset;
    }
}

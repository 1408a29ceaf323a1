/*
 * Wraps the Prime31 Android Twitter and Facebook plugins behind a scene-wide singleton that logs
 * users in, posts localized messages, and reports outcomes through public Action fields. Each post
 * method first checks for a live session. Without one it sets a wants-to-post flag, stores the
 * score in oldScore for score posts, and starts login; the login-success handlers then replay
 * every flagged post. Unlock-levels posts set waitingForPostCallback, which the result handlers
 * read to choose between the unlock or cancel events and the plain posted event. Plugin handlers
 * are attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class SocialNetworkManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so callers find null before Awake has run or after
	/// the object is destroyed.
	/// </summary>
	public static SocialNetworkManager instance;
	
	/// <summary>
	/// Refreshed from the session's permission list when a session opens and when reauthorization
	/// succeeds.
	/// </summary>
	private bool hasPublishPermission;
	private bool hasPublishActions;
	
	/// <summary>
	/// Deferred-post flags: set when a post is asked for without a session, read by the
	/// login-success handler to replay the post, and cleared once the post is actually issued.
	/// </summary>
	private bool wantsToPostInFacebookScoreAfterLogin;
	private bool wantsToPostInTwitterScoreAfterLogin;
	
	private bool wantsToPostInFacebookAfterLogin;
	private bool wantsToPostInTwitterAfterLogin;
	
	/// <summary>
	/// Cleared when the unlock post is issued. The Facebook one is also cleared by dialog,
	/// share-dialog or reauthorization failures that arrive while no post is awaited.
	/// </summary>
	private bool wantsToShareOnTwitterToUnlockLevels;
	private bool wantsToShareOnFacebookToUnlockLevels;
	/// <summary>
	/// True from the moment an unlock-levels post is issued until the first result handler consumes
	/// it. One flag serves both Twitter and Facebook, so only one unlock post can be tracked at a
	/// time.
	/// </summary>
	private bool waitingForPostCallback;
	/// <summary>
	/// Score kept for replay after login. Both score-post methods overwrite it, and a successful
	/// tweet sheet resets it to 0.
	/// </summary>
	private int oldScore = 0;
	
	/// <summary>
	/// Outcome events for listeners. Each is invoked only after a null check, so any of them may be
	/// left unassigned.
	/// </summary>
	public System.Action E_evntTwitterLogged;
	public System.Action E_evntFacebookLogged;
	
	public System.Action E_evntFacebookPosted;
	public System.Action E_evntTwitterPosted;
	
	/// <summary>
	/// Raised instead of the plain posted events when a result arrives while waitingForPostCallback
	/// is set. E_evntPostCancelled covers the failure or cancel side of that same case.
	/// </summary>
	public System.Action E_evntFacebookPostedToUnlockLevels;
	public System.Action E_evntTwitterPostedToUnlockLevels;
	public System.Action E_evntPostCancelled;
	
	void Awake()
	{
		// The last Awake wins, so a second manager in the scene replaces the reference.
		instance = this; 
	}
	
	// Use this for initialization
	void Start () 
	{
		// Both plugins are set up here, in Start, which Unity runs after every Awake; calls made
		// from Awake methods therefore happen before this setup.
		TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET", "twitterplugin");
		
		FacebookAndroid.init (true);
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	void OnEnable()
	{
		// Every subscription here is removed one-for-one in OnDisable. Without that pairing, the
		// static plugin events would keep calling into a disabled or destroyed object.
		TwitterManager.loginSucceededEvent += LoginSucceeded;
		TwitterManager.loginFailedEvent += LoginFailed;
		TwitterManager.requestDidFinishEvent += RequestDidFinishEvent;
		TwitterManager.requestDidFailEvent += RequestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent += TweetSheetCompletedEvent;
		
		FacebookManager.sessionOpenedEvent += SessionOpenedEvent;
		FacebookManager.loginFailedEvent += LoginFailedEvent;
		FacebookManager.dialogCompletedWithUrlEvent += DialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent += DialogFailedEvent;
		FacebookManager.facebookComposerCompletedEvent += FacebookComposerCompletedEvent;
		FacebookManager.reauthorizationFailedEvent += ReauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent += ReauthorizationSucceededEvent;
		FacebookManager.shareDialogFailedEvent += ShareDialogFailedEvent;
		FacebookManager.shareDialogSucceededEvent += ShareDialogSucceededEvent;
	}
	
	void OnDisable()
	{
		TwitterManager.loginSucceededEvent -= LoginSucceeded;
		TwitterManager.loginFailedEvent -= LoginFailed;
		TwitterManager.requestDidFinishEvent -= RequestDidFinishEvent;
		TwitterManager.requestDidFailEvent -= RequestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent -= TweetSheetCompletedEvent;
		
		FacebookManager.sessionOpenedEvent -= SessionOpenedEvent;
		FacebookManager.loginFailedEvent -= LoginFailedEvent;
		FacebookManager.dialogCompletedWithUrlEvent -= DialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent -= DialogFailedEvent;
		FacebookManager.facebookComposerCompletedEvent -= FacebookComposerCompletedEvent;
		FacebookManager.reauthorizationFailedEvent -= ReauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent -= ReauthorizationSucceededEvent;
		FacebookManager.shareDialogFailedEvent -= ShareDialogFailedEvent;
		FacebookManager.shareDialogSucceededEvent -= ShareDialogSucceededEvent;
	}
	
	/// <summary>
	/// Refreshes the permission flags, notifies listeners, then replays the deferred Facebook posts
	/// in the order score, plain, unlock. Each replayed method clears its own flag when it finds
	/// the session valid.
	/// </summary>
	void SessionOpenedEvent()
	{
		hasPublishPermission = FacebookAndroid.getSessionPermissions().Contains("publish_stream");
		hasPublishActions = FacebookAndroid.getSessionPermissions().Contains("publish_actions");
		if(E_evntFacebookLogged != null) E_evntFacebookLogged();
		
		if(wantsToPostInFacebookScoreAfterLogin)
			PostScoreToFacebookWall(oldScore);
		if(wantsToPostInFacebookAfterLogin)
			PostInFacebook();
		if(wantsToShareOnFacebookToUnlockLevels)
			PostInFacebookToUnlockLevels();
	}
	
	void CompletionHandler(string error, object result)
	{
		
	}
	
	/* TWITTER FUNCTIONS */
	
	/// <summary>
    /// Checks if twitter is logged
    /// </summary>
	public bool CheckTwitterIsLogged()
	{
		return TwitterAndroid.isLoggedIn();
	}
	
	/// <summary>
    /// Pop window to login twitter
    /// </summary>
	public void LoginTwitter()
	{
		TwitterAndroid.showLoginDialog(false);
	}
	
	/// <summary>
    /// Post a status twitter
    /// </summary>
	public void PostInTwitter()
	{
		// When logged in, the status text follows the global language, and any language not listed
		// falls back to the English text. Otherwise the request is remembered, the login dialog is
		// shown, and LoginSucceeded calls this method again.
		if(TwitterAndroid.isLoggedIn())
		{
			wantsToPostInTwitterAfterLogin = false;
			
			switch(RootGameManager.instance.globalLanguage)
			{
				case LanguageType._ENGLISH:
					TwitterAndroid.postStatusUpdate("I'm playing #FullBlast on Android, http://goo.gl/tXH2Dc");
					break;
				case LanguageType._CATALAN:
					TwitterAndroid.postStatusUpdate("Estic jugant a #FullBlast en Android, http://goo.gl/tXH2Dc");
					break;
				case LanguageType._SPANISH:
					TwitterAndroid.postStatusUpdate("Estoy jugando a #FullBlast en Android, http://goo.gl/tXH2Dc");
					break;
				default:
					TwitterAndroid.postStatusUpdate("I'm playing #FullBlast on Android, http://goo.gl/tXH2Dc");
					break;
			}
		}
		else
		{
			wantsToPostInTwitterAfterLogin = true;
			LoginTwitter();
		}
	}
	
	/// <summary>
    /// Post score twitter
    /// </summary>
	public void PostScoreInTwitter(int theScore)
	{
		// Stored before the login check so the replay uses the same score. For example,
		// PostScoreInTwitter(1200) while logged out saves 1200, and after login LoginSucceeded
		// passes 1200 back in.
		oldScore = theScore;
		
		if(TwitterAndroid.isLoggedIn())
		{
			wantsToPostInTwitterScoreAfterLogin = false;
			
			switch(RootGameManager.instance.globalLanguage)
			{
				case LanguageType._ENGLISH:
					TwitterAndroid.postStatusUpdate("I've scored " + theScore + " points playing #FullBlast on Android");
					break;
				case LanguageType._CATALAN:
					TwitterAndroid.postStatusUpdate("He aconseguit " + theScore + " punts jugant a #FullBlast en Android");
					break;
				case LanguageType._SPANISH:
					TwitterAndroid.postStatusUpdate("He conseguido " + theScore + " puntos jugando a #FullBlast en Android");
					break;
				default:
					TwitterAndroid.postStatusUpdate("I've scored " + theScore + " points playing #FullBlast on Android");
					break;
			}
		}
		else
		{
			wantsToPostInTwitterScoreAfterLogin = true;
			LoginTwitter();
		}
	}
	
	/// <summary>
    /// Post a status twitter to unlock levels
    /// </summary>
	public void PostInTwitterToUnlockLevels()
	{
		// Unlike the other Twitter posts, this one arms waitingForPostCallback. The next request
		// or tweet-sheet result then reports unlock or cancel rather than a plain post.
		if(TwitterAndroid.isLoggedIn())
		{
			wantsToShareOnTwitterToUnlockLevels = false;
			waitingForPostCallback = true;
			
			switch(RootGameManager.instance.globalLanguage)
			{
				case LanguageType._ENGLISH:
					TwitterAndroid.postStatusUpdate("I got extra levels on FullBlast, http://goo.gl/ttJ6OU");
					break;
				case LanguageType._CATALAN:
					TwitterAndroid.postStatusUpdate("He aconseguit nivells extra en FullBlast, http://goo.gl/ttJ6OU");
					break;
				case LanguageType._SPANISH:
					TwitterAndroid.postStatusUpdate("He conseguido niveles extra en FullBlast, http://goo.gl/ttJ6OU");
					break;
				default:
					TwitterAndroid.postStatusUpdate("I got extra levels on FullBlast, http://goo.gl/ttJ6OU");
					break;
			}
		}
		else
		{
			wantsToShareOnTwitterToUnlockLevels = true;
			LoginTwitter();
		}
	}
	
	/// <summary>
	/// Listeners hear of the login before any deferred tweet is sent. The replays then run in the
	/// order score, plain, unlock.
	/// </summary>
	void LoginSucceeded(string username)
	{
		if(E_evntTwitterLogged != null) E_evntTwitterLogged();
		
		if(wantsToPostInTwitterScoreAfterLogin)
			PostScoreInTwitter(oldScore);
		if(wantsToPostInTwitterAfterLogin)
			PostInTwitter();
		if(wantsToShareOnTwitterToUnlockLevels)
			PostInTwitterToUnlockLevels();
	}

	/// <summary>
	/// Drops the deferred score and plain tweet requests, so a later successful login does not post
	/// them.
	/// </summary>
	void LoginFailed(string error)
	{
		wantsToPostInTwitterScoreAfterLogin = false;
		wantsToPostInTwitterAfterLogin = false;
	}
	// post failed
	void RequestDidFailEvent(string error)
	{
		// A failed request matters only while an unlock post is awaited: the flag is consumed and
		// listeners get E_evntPostCancelled. Any other failure is ignored.
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(E_evntPostCancelled != null) E_evntPostCancelled();
		}
	}
	
	// update posted if needed
	void RequestDidFinishEvent(object result)
	{
		// A null result raises nothing. A non-null result raises the unlock event if an unlock
		// post was awaited, consuming the flag, or the plain posted event otherwise.
		if(result != null)
		{
			if(waitingForPostCallback)
			{
				waitingForPostCallback = false;
				if(E_evntTwitterPostedToUnlockLevels != null) E_evntTwitterPostedToUnlockLevels();
			}
			else
			{
				if(E_evntTwitterPosted != null) E_evntTwitterPosted();
			}
		}
	}
	
	// dialog completed
	void TweetSheetCompletedEvent(bool didSucceed)
	{
		// On success the pending score and plain-post requests are dropped and oldScore is reset,
		// then the same unlock-or-plain choice as RequestDidFinishEvent is made. A failed sheet
		// reports cancellation only when an unlock post was awaited.
		if(didSucceed)
		{
			oldScore = 0;
			wantsToPostInTwitterAfterLogin = false;
			wantsToPostInTwitterScoreAfterLogin = false;
			if(waitingForPostCallback)
			{
				waitingForPostCallback = false;
				if(E_evntTwitterPostedToUnlockLevels != null) E_evntTwitterPostedToUnlockLevels();
			}
			else
			{
				if(E_evntTwitterPosted != null) E_evntTwitterPosted();
			}
		}
		else if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(E_evntPostCancelled != null) E_evntPostCancelled();
		}
	}
	
	
	/* FACEBOOK FUNCTIONS */
	
	/// <summary>
    /// Checks if facebook is logged
    /// </summary>
	public bool CheckFacebookIsLogged()
	{
		// Every Facebook post method uses this same session check as its login test.
		return FacebookAndroid.isSessionValid();
	}
	
	/// <summary>
    /// Pop window to login facebook
    /// </summary>
	public void LoginFacebook() 
	{
		// Requests read permissions only. Publish permissions are requested separately by
		// ReauthorizeWithPermissions, whose success refreshes the permission flags.
		FacebookAndroid.loginWithReadPermissions (new string[]{"email", "user_birthday"});
	}
	
	public void ReauthorizeWithPermissions()
	{
		FacebookAndroid.reauthorizeWithPublishPermissions (new string[]{ "publish_actions", "manage_friendlists" }, FacebookSessionDefaultAudience.Everyone);
	}
	
	/// <summary>
    /// Post a score facebook
    /// </summary>
	public void PostScoreToFacebookWall(int theScore)
	{
		// Recorded before the session check so SessionOpenedEvent can pass the same score back in
		// after login.
		oldScore = theScore;

		if(FacebookAndroid.isSessionValid())
		{
			wantsToPostInFacebookScoreAfterLogin = false;
			
			string statusFB = "";
			
			switch(RootGameManager.instance.globalLanguage)
			{
				case LanguageType._ENGLISH:
					statusFB = "I've scored " + theScore + " points playing FullBlast on Android";
					break;
				case LanguageType._CATALAN:
					statusFB = "He aconseguit " + theScore + " punts jugant a FullBlast en Android";
					break;
				case LanguageType._SPANISH:
					statusFB = "He conseguido " + theScore + " puntos jugando a FullBlast en Android";
					break;
				default:
					statusFB = "I've scored " + theScore + " points playing FullBlast on Android";
					break;
			}
			
			// The post goes out through the share dialog with a link, a name and the localized
			// description. Its outcome arrives later through the plugin events handled below, not
			// as a return value.
			Dictionary<string, object> feedParams = new Dictionary<string, object>();
			feedParams.Add("link", "http://goo.gl/tXH2Dc");
			feedParams.Add("name", "FullBlast");
			feedParams.Add("description", statusFB);
			FacebookAndroid.showFacebookShareDialog( feedParams );
		}
		else
		{
			wantsToPostInFacebookScoreAfterLogin = true;
			LoginFacebook();
		}
	}
	
	/// <summary>
    /// Post a status in facebook
    /// </summary>
	public void PostInFacebook()
	{
		// Same deferral pattern as PostInTwitter: without a session the flag is set, and
		// SessionOpenedEvent calls this method again after login.
		if(FacebookAndroid.isSessionValid())
		{
			wantsToPostInFacebookAfterLogin = false;
			
			string statusFB = "";
			
			switch(RootGameManager.instance.globalLanguage)
			{
				case LanguageType._ENGLISH:
					statusFB = "I'm playing FullBlast on Android";
					break;
				case LanguageType._CATALAN:
					statusFB = "Estic jugant a FullBlast en Android";
					break;
				case LanguageType._SPANISH:
					statusFB = "Estoy jugando a FullBlast en Android";
					break;
				default:
					statusFB = "I'm playing FullBlast on Android";
					break;
			}
			
			Dictionary<string, object> feedParams2 = new Dictionary<string, object>();
			feedParams2.Add("link", "http://goo.gl/tXH2Dc");
			feedParams2.Add("name", "FullBlast");
			feedParams2.Add("description", statusFB);
			FacebookAndroid.showFacebookShareDialog( feedParams2 );
		}
		else
		{
			wantsToPostInFacebookAfterLogin = true;
			LoginFacebook();
		}
	}
	/// <summary>
    /// Post a status in facebook to unlock levels
    /// </summary>
	public void PostInFacebookToUnlockLevels()
	{
		
		// Arms waitingForPostCallback before the dialog opens, so whichever Facebook result
		// handler fires first reports unlock or cancel. This dialog also carries picture and
		// caption entries that the other posts leave out.
		if(FacebookAndroid.isSessionValid())
		{
			wantsToShareOnFacebookToUnlockLevels = false;
			waitingForPostCallback = true;
			
			string statusFB = "";
			
			switch(RootGameManager.instance.globalLanguage)
			{
				case LanguageType._ENGLISH:
					statusFB = "I got extra levels on FullBlast";
					break;
				case LanguageType._CATALAN:
					statusFB = "He aconseguit nivells extra en FullBlast";
					break;
				case LanguageType._SPANISH:
					statusFB = "He conseguido niveles extra en FullBlast";
					break;
				default:
					statusFB = "I got extra levels on FullBlast";
					break;
			}
			
			Dictionary<string, object> feedParams2 = new Dictionary<string, object>();
			feedParams2.Add("link", "http://www.studio.example/index.php?nav=fb");
			feedParams2.Add("name", "FullBlast");
			feedParams2.Add("description", statusFB);
			feedParams2.Add("picture", "http://studio.example/objects/pages/fb/fullblast_fb.jpg");
			feedParams2.Add("caption", "FullBlast");
			FacebookAndroid.showFacebookShareDialog( feedParams2 );
		}
		else
		{
			wantsToShareOnFacebookToUnlockLevels = true;
			LoginFacebook();
		}
	}
	
	/* New Event Handlers */
	void LoginFailedEvent(P31Error error)
	{
		// Drops the deferred score and plain-post requests after a failed Facebook login.
		wantsToPostInFacebookScoreAfterLogin = false;
		wantsToPostInFacebookAfterLogin = false;
	}
	
	/// <summary>
	/// The URL is checked only while an unlock post is awaited: a null or empty URL counts as a
	/// cancelled dialog, any other URL as a completed post. With nothing awaited, the plain posted
	/// event fires whatever the URL.
	/// </summary>
	void DialogCompletedWithUrlEvent(string url)
	{
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(string.IsNullOrEmpty(url))
			{
				if(E_evntPostCancelled != null) E_evntPostCancelled();
			}
			else
			{
				if(E_evntFacebookPostedToUnlockLevels != null) E_evntFacebookPostedToUnlockLevels();
			}
		}
		else
		{
			if(E_evntFacebookPosted != null) E_evntFacebookPosted();
		}
	}
	
	void DialogFailedEvent(P31Error error)
	{
		// A dialog failure during an awaited unlock post reports cancellation. Otherwise it clears
		// any deferred unlock request, so that request is not replayed after a later login.
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(E_evntPostCancelled != null) E_evntPostCancelled();
		}
		else
		{
			wantsToShareOnFacebookToUnlockLevels = false;
		}
	}
	
	void FacebokDialogCompleted()
	{
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(E_evntFacebookPostedToUnlockLevels != null) E_evntFacebookPostedToUnlockLevels();
		}
		else
		{
			if(E_evntFacebookPosted != null) E_evntFacebookPosted();
		}
	}
	
	/// <summary>
	/// With an unlock post awaited, didSucceed chooses between the unlock event and the cancel
	/// event. Otherwise the plain posted event fires whether or not the composer succeeded.
	/// </summary>
	void FacebookComposerCompletedEvent(bool didSucceed)
	{
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(didSucceed)
			{
				if(E_evntFacebookPostedToUnlockLevels != null) E_evntFacebookPostedToUnlockLevels();
			}
			else
			{
				if(E_evntPostCancelled != null) E_evntPostCancelled();
			}
		}
		else
		{
			if(E_evntFacebookPosted != null) E_evntFacebookPosted();
		}
	}
	
	void ReauthorizationSucceededEvent()
	{
		// Recomputes both permission flags from the session after publish permissions are granted,
		// the same check SessionOpenedEvent makes.
		hasPublishPermission = FacebookAndroid.getSessionPermissions().Contains("publish_stream");
		hasPublishActions = FacebookAndroid.getSessionPermissions().Contains("publish_actions");
	}
	
	/// <summary>
	/// Same handling as DialogFailedEvent: cancel an awaited unlock post, or else forget a deferred
	/// unlock request.
	/// </summary>
	void ReauthorizationFailedEvent(P31Error error)
	{
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(E_evntPostCancelled != null) E_evntPostCancelled();
		}
		else
		{
			wantsToShareOnFacebookToUnlockLevels = false;
		}
	}

	/// <summary>
	/// Share-dialog failures follow the same cancel-or-forget rule as the other Facebook failure
	/// handlers.
	/// </summary>
	void ShareDialogFailedEvent(P31Error error)
	{
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(E_evntPostCancelled != null) E_evntPostCancelled();
		}
		else
		{
			wantsToShareOnFacebookToUnlockLevels = false;
		}
	}
	
	void ShareDialogSucceededEvent(Dictionary<string, object> dict)
	{
		// For an awaited unlock post, the dictionary must hold the completion-gesture key and also
		// some value equal to "post" to count as posted; if either is missing, the post counts as
		// cancelled. ContainsValue searches all values, not only the gesture entry. For example, a
		// gesture value of "cancel" with no other "post" value gives E_evntPostCancelled.
		if(waitingForPostCallback)
		{
			waitingForPostCallback = false;
			if(dict.ContainsKey("com.facebook.platform.extra.COMPLETION_GESTURE"))
			{
				if(dict.ContainsValue("post"))
				{
					if(E_evntFacebookPostedToUnlockLevels != null) E_evntFacebookPostedToUnlockLevels(); 
				}
				else
				{
					if(E_evntPostCancelled != null) E_evntPostCancelled();
				}
			}
			else
			{
				if(E_evntPostCancelled != null) E_evntPostCancelled();
			}
		}
		else
		{
			if(E_evntFacebookPosted != null) E_evntFacebookPosted();
		}
	}
}

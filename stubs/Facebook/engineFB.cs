// Stand-in for the Facebook sign-in plug-in (Facebook.Unity.EP.engineFB): sign-in is not rebuilt.
// login() signs no one in and raises OnLoggedIn; only a test's own call of SignIn makes a user
// signed in, whose id login() keeps as PlayerPrefs "playerFBId" and getUser() hands to OnGetUser.
using System;
using UnityEngine;

namespace Facebook.Unity.EP
{
	public class engineFB
	{
		public static Action OnLoggedIn;
		public static Action<string, string, string> OnGetUser;
		static string userId, userName, userEmail;

		/// <summary>For tests only: the user the sign-in service would accept.</summary>
		public static void SignIn(string id, string name, string email) { userId = id; userName = name; userEmail = email; }

		public bool IsLoggedIn { get { return userId != null; } }

		public void init() { }

		/// <summary>Asks the user to sign in; the answer comes on the next frame through OnLoggedIn.</summary>
		public void login()
		{
			if (IsLoggedIn) PlayerPrefs.SetString("playerFBId", userId);
			EngineHost.Post(() => OnLoggedIn?.Invoke());
		}

		public void logout() { userId = userName = userEmail = null; }

		public void getUser()
		{
			if (IsLoggedIn) OnGetUser?.Invoke(userId, userName, userEmail);
		}

		public void CallAppRequestAsFriendSelector() { Debug.Log("Facebook: invite friends (not available here)"); }
	}
}

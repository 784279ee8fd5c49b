/*
 * Lazy singleton that tracks the signed-in profile and links it to the inventory and the cloud
 * save. The remote panel, the remembered last user and the local account are the three login
 * paths. Their successful logins set Profile, mostly store its id as UserProfile.LastUser, and
 * call ConnectInventory, which binds the inventory to the user id and can log the profile into the
 * cloud service. LoginSelected is set only there, so UpdateLogin retries the cloud login only
 * after a connect. Coins and SolvedLevels read and write the economy currency "CO" and the
 * statistic "Levels".
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Login;
using EldeTo.Services;

public class PlayerManager
{
	private PlayerManager()
	{
        // Runs on the first access to Instance and selects PlayFabService as the cloud backend
        // before any cloud login is made.
        BaseService<ICloudService>.SelectService( "PlayFabService" );
	}

    private static PlayerManager instance = null;

    public static PlayerManager Instance
    {
        get
        {
            if( instance == null )
			{
				instance = new PlayerManager();
			}
			return instance;
        }
    }

	public IUserProfile Profile { get; private set; }

	/// <summary>
	/// Decides whether local and non-PlayFab last-user logins also log into the cloud; the PlayFab
	/// paths always connect.
	/// </summary>
	public bool LocalUserConnectToClound = true;

	public bool IsLoggedIn
	{
		get{
			return (Profile != null);
		}
	}

    public void LoginRemote()
    {
        Dictionary<string,string> data = new Dictionary<string,string>();
        // The same data dictionary goes to the panel and to the three handlers, which read its
        // "username", "password" and "email" keys when they run. Closing with -1 while still
        // logged out falls back to LoginLocalOrLastUser.
        PFLoginPanel.Show( callback => LoginWithProfile( data, callback ), callback => RegisterWithProfile( data, callback ), callback => ForgetProfilePassword( data ), delegate( int selected ) {
            if( selected == -1 && Profile == null )
            {
                LoginLocalOrLastUser();
            }
        }, data );
    }

	public void LoginLocalOrLastUser()
	{
		// A remembered local or PlayFab user is restored without a new network login; any other
		// service, or no remembered user, gets a fresh local login.
		if( EldeTo.UserProfile.HasLastUser )
		{
			IUserProfile profile = UserProfile.Get( EldeTo.UserProfile.LastUser );
			if( string.Equals( profile.ServiceName, "LocalUserService" ) ||
			   string.Equals( profile.ServiceName, "PlayFabService" ) )
			{
				LoginWithLastUser();
			}
			else {
				LoginLocal();
			}
		}
		else {
			LoginLocal();
		}
	}

	public void Logout()
	{
		// The remembered user and the profile are cleared, so IsLoggedIn turns false.
		EldeTo.UserProfile.LastUser = string.Empty;
		Profile = null;
	}

    public void LoginLocal()
    {
		// On failure only a log line is written, and Profile keeps its previous value.
		LocalUserService.Instance.Login( delegate( LoginResult result ) {
			Debug.Log( "LoginController.LoginLocalServiceWithoutCloud() - success" );

			Profile = result.Profile;
			EldeTo.UserProfile.LastUser = Profile.UserId;
			ConnectInventory( Profile, LocalUserConnectToClound );

		}, delegate( ServiceError error ) {
			Debug.Log( "PlayerManager.LoginLocalServiceWithoutCloud() - failed for reason: " + error.ErrorMessage );
		} );
    }
	public void LoginWithLastUser()
	{
		Profile = UserProfile.Get( EldeTo.UserProfile.LastUser );
		// PlayFab profiles always connect to the cloud; others follow LocalUserConnectToClound.
		bool connect = ( string.Equals (Profile.ServiceName, "PlayFabService") ) ? true : LocalUserConnectToClound;
		ConnectInventory (Profile, connect);

	}

    /// <summary>
    /// True only when a remembered user exists, its profile loads, and it belongs to
    /// PlayFabService.
    /// </summary>
    public bool LoggedWithRemoteService()
    {
        if (UserProfile.HasLastUser)
        {
            IUserProfile profile = UserProfile.Get(UserProfile.LastUser);
            if(profile != null)
            {
                return (string.Equals(profile.ServiceName, "PlayFabService"));
            }
        }
        return false;
    }

    private void LoginWithPlayFab( IUserProfile profile )
	{
		UserProfile userProfile = UserProfile.Get( profile.UserId );
		// Logs in with the stored credentials. If that fails, the stored profile is used instead,
		// so both outcomes set Profile and connect the inventory with a cloud login.
		PlayFabService.Instance.Login( userProfile.UserName, userProfile.Password, delegate( LoginResult result ) {
			Profile = result.Profile;
			EldeTo.UserProfile.LastUser = Profile.UserId;
			ConnectInventory( Profile, true );
		}, delegate( ServiceError error ) {
			Profile = userProfile;
			EldeTo.UserProfile.LastUser = Profile.UserId;
			ConnectInventory( Profile, true );
		} );
	}

    public void LoginWithProfile( Dictionary<string,string> data, UnityAction callback )
    {
        // On success the callback runs before the panel closes with 1, and then the inventory
        // connects. On error a message panel shows and the callback runs once it is dismissed,
        // leaving the login panel open. Missing keys make the dictionary throw
        // KeyNotFoundException.
        PlayFabService.Instance.Login( data["username"], data["password"], delegate( LoginResult result ) {
            Profile = result.Profile;
            EldeTo.UserProfile.LastUser = Profile.UserId;
            if( callback != null )
                callback();
            
            PFLoginPanel.Instance.Close(1);

            ConnectInventory( Profile, true );
        }, delegate( ServiceError error ) {
            PFMessagePanel.Show( "Login Error", error.ErrorMessage, new string[] { "OK" }, delegate( int response ) {
                if( callback != null )
                    callback();
            } );
        } );
    }
    
    public void RegisterWithProfile( Dictionary<string,string> data, UnityAction callback )
    {
        // Follows the same pattern as LoginWithProfile but also needs the "email" key.
        PlayFabService.Instance.Register( data["username"], data["password"], data["email"], delegate( LoginResult result ) {
            Profile = result.Profile;
            EldeTo.UserProfile.LastUser = Profile.UserId;
            if( callback != null )
                callback();

            PFLoginPanel.Instance.Close(1);

            ConnectInventory( Profile, true );
        }, delegate( ServiceError error ) {
            PFMessagePanel.Show( "Signup Error", error.ErrorMessage, new string[] { "OK" }, delegate( int response ) {
                if( callback != null )
                    callback();
            } );
        } );
    }
    
    public void ForgetProfilePassword( Dictionary<string,string> data )
    {
        // Only a success handler is passed; on success the panel goes back to its login view.
        PlayFabService.Instance.ForgetPassword( data[ "email" ], success => {
            PFLoginPanel.Instance.ShowLoginPanel();
        } );
    }

	private void ConnectInventory( IUserProfile profile, bool connectToCloud )
	{
		Debug.Log( "LoginController.ConnectInventory() - profile: " + profile );
		if( profile != null )
		{
			// The inventory is paused while it is bound to the new user id. SaveState runs for a
			// user that has no inventory yet. Updates are then stopped until a successful cloud
			// login restarts them.
			Inventory.Paused = true;
			Inventory.Connect( profile.UserId );
			if( !Inventory.HasInventory( profile.UserId ) )
			{
				Inventory.SaveState();
			}
			Inventory.Paused = false;
            ServiceManager.Instance.StopInventoryUpdate();
			
			if( connectToCloud )
			{
				LoginCloudService( profile );
			}
			
			LoginSelected = true;
		}
	}
	
	/// <summary>
	/// On success the profile's login data goes to the inventory and periodic inventory updates
	/// resume; on failure they stay stopped.
	/// </summary>
	private void LoginCloudService( IUserProfile profile )
	{
		CloudService.LoginWithProfile( profile, true, result => {
			Inventory.UpdateLoginData( profile );
			ServiceManager.Instance.StartInventoryUpdate();
		}, error => {
			ServiceManager.Instance.StopInventoryUpdate();
		} );
	}

	private bool LoginSelected;

	public void UpdateLogin()
	{
		Debug.Log ("PlayerManager.UpdateLogin()");
		// Retries the cloud login only after ConnectInventory has run for a profile, and only if
		// cloud linking is allowed or a PlayFab profile is stored.
		if( IsLoggedIn && LoginSelected )
		{

			if( LocalUserConnectToClound || UserProfile.HasUserProfile( "PlayFabService" ) )
			{
				LoginCloudService( Profile );
			}
		}
	}

	public int Coins
	{
		get{ 
			return EconomyService.GetCurrency( "CO" );
		}
		set {
			EconomyService.SetCurrency( "CO", value );
		}
	}

	public int SolvedLevels
	{
		get{ 
			return EconomyService.GetStatistic( "Levels", 0 );
		}
		set {
			EconomyService.SetStatistic( "Levels", value );
		}
	}

}

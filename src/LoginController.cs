using System;
using UnityEngine;
using EldeTo;
using EldeTo.Gamer;
using EldeTo.Promotion;
using EldeTo.Social;

/// <summary>
/// Beside ServiceManager: once the services are up it selects the social and gamer service
/// (Google Play Games) and the promotion service, and starts the cloud save; once nobody is
/// logged in, it logs the player in through PlayerManager, the last user or else a local player,
/// and signs in to the social service.
/// </summary>
public class LoginController : MonoBehaviour, ILoginController
{
	public void Initialize()
	{
		BaseService<ISocialService>.SelectService( "SocialGameService" );
		BaseService<IGamerService>.SelectService( "SocialGameService" );
		BaseService<IPromotionService>.SelectService( "LocalUserService" );
		GameSettings.InitCloudSave();
	}

	public bool IsLoginTime()
	{
		return !PlayerManager.Instance.IsLoggedIn;
	}

	public void LaunchLoginProcess( Action<bool> callback )
	{
		PlayerManager.Instance.LoginLocalOrLastUser();
		SocialService.Login( result => { }, error => { } );
		callback( PlayerManager.Instance.IsLoggedIn );
	}
}

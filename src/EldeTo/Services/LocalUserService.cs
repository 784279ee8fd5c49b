using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Cloud = EldeTo.Cloud;
using Promotion = EldeTo.Promotion;
using Social = EldeTo.Social;

namespace EldeTo.Services
{
	/// <summary>
	/// Local user service, if device is unable to use Game Center.
	/// Assign UI components to display user name and picture.
	/// Client app listen events to decide UI functions.
	/// </summary>
	public class LocalUserService : MonoBehaviour, Social.ISocialService, Promotion.IPromotionService, IBaseService, ILoginService
	{
		public const string Name = "LocalUserService";

		public const string InstallationKey = "SSLocalUser";

		public static LocalUserService Instance { get; private set; }

		public bool Authenticating { get { return false; } }

		public string ServiceName { get { return Name; } }

		public string InstallationId
		{
			// An empty string means no id exists yet. Login treats it as the trigger to restore or
			// create one.
			get { return PlayerPrefs.GetString(InstallationKey, String.Empty); }
			private set
			{
				// Saved immediately so the id is kept even if the app is killed before Unity
				// flushes preferences on quit.
				PlayerPrefs.SetString(InstallationKey, value);
				PlayerPrefs.Save();
			}
		}

		[HeaderAttribute("Test properties")]
		public bool CleanInstall = false;

		public string UserName = "Player";

		// User avatar image.
		public Sprite UserImage;

		[TooltipAttribute("Installation Id is stored cloud service. If id found in cloud then it is used for id.")]
		public bool UseCloudService;

		private UserProfile currentProfile = null;

		/// <summary>
		/// Returns user profile.
		/// </summary>
		public IUserProfile Profile { get { return currentProfile; } }

		/// <summary>
		/// Returns true when user profile is ready.
		/// </summary>
		public bool IsReady { get { return isReady; } }

		/// <summary>
		/// Returns true when service is initialized.
		/// </summary>
		public bool IsInitialized { get { return isInitialized; } }

		/// <summary>
		/// Return true when user is logged in.
		/// </summary>
		/// <param name="profile">User profile.</param>
		public bool IsUserLoggedIn(IUserProfile profile)
		{
			// Reference equality: a profile object with the same id but a different instance does
			// not count as logged in.
			return profile != null && currentProfile == profile;
		}

		/// <summary>
		/// Returns true when user is logged in.
		/// </summary>
		public bool IsLoggedIn { get { return isLoggedIn; } }

		[Header("Promotional properties")]
		/// <summary>
		/// URL where promotions can be downloaded.
		/// </summary>
		public string PromotionUrl = String.Empty;

		/// <summary>
		/// Set true when user profile is ready.
		/// </summary>
		private bool isReady = false;

		/// <summary>
		/// Set true when service is initialized.
		/// </summary>
		private bool isInitialized = false;

		/// <summary>
		/// Set true when user is logged in.
		/// </summary>
		private bool isLoggedIn = false;

		/// <summary>
		/// List of promotions.
		/// </summary>
		private List<Promotion.PromotionItem> promotionItems = new List<Promotion.PromotionItem>();

		/// <summary>
		/// Last updated.
		/// </summary>
		private DateTime promotionUpdated = DateTime.MinValue;

		/// <summary>
		/// Initialize the service.
		/// </summary>
		public void Initialize(Type type, Dictionary<String, String> setup = null)
		{
			Debug.Log("LocalUserService.Initialize() - type: " + type);

			// Repeated calls are ignored, so Instance and the succeeded event are set only once
			// per component.
			if(!isInitialized)
			{
				// Clearing the stored id makes the next Login behave like a first install. With
				// the cloud enabled, it may still restore the cloud id.
				if(CleanInstall)
				{
					InstallationId = string.Empty;
				}

				Instance = this;

				isInitialized = true;

				BaseService<Social.ISocialService>.CallInitializeSucceeded(this);
			}
		}

		private static string CreateInstallationId()
		{
			var date = DateTime.Now;
			// The id is "ID", the local clock ticks, then a four-digit random suffix. Range(0,
			// 9999) with ints excludes 9999, so the suffix runs from 0000 to 9998.
			var randomId = "ID" + date.Ticks + UnityEngine.Random.Range(0, 9999).ToString("0000");
			Debug.Log("LocalUserService.CreateInstallationId() - id: " + randomId);
			return randomId;
		}

		/// <summary>
		/// Loggin to the game network.
		/// </summary>
		/// <param name="resultCallback">Login result.</param>
		/// <param name="errorCallback">Error message.</param>
		public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			Debug.Log("LocalUserService.Login()");

			// Order matters here: the local id is used first, then the cloud copy, and a new id is
			// created only when neither exists. That keeps a reinstall on the same cloud account
			// from getting a second identity.
			if(string.IsNullOrEmpty(InstallationId))
			{
				// If cloud service is in use then try to load id from there.
				if(UseCloudService)
				{
					string cloudInstallationId = Cloud.CloudStore.GetString(InstallationKey);

					if(!String.IsNullOrEmpty(cloudInstallationId))
					{
						Debug.Log("LocalUserService.Login() - InstallationId did found on cloud. This id is used.");
						InstallationId = cloudInstallationId;
					}
				}

				if(string.IsNullOrEmpty(InstallationId))
				{
					Debug.Log("LocalUserService.Login() - Installation id did not found, we are creating new one!");
					InstallationId = CreateInstallationId();

					// A newly created id is pushed to the cloud right away so a later install can
					// restore it. A restored id is never written back.
					if(UseCloudService)
					{
						Debug.Log("LocalUserService.Login() - Store id to the cloud.");
						Cloud.CloudStore.Set(InstallationKey, InstallationId);
						Cloud.CloudStore.Save();
						Cloud.CloudStore.Synchronize();
					}
				}
			}

			// With a null result callback the id is still ensured, but no profile is built and the
			// service never becomes ready or logged in.
			if(resultCallback != null)
			{
				// The profile is keyed by the installation id. The display name is only seeded
				// from UserName when the stored name is empty, so a rename survives later logins.
				currentProfile = UserProfile.Get(InstallationId);
				currentProfile.ServiceName = Name;
				currentProfile.UserName = UserName;
				UserProfile.SetUserId(ServiceName, currentProfile.UserId);

				if(String.IsNullOrEmpty(currentProfile.Name))
				{
					currentProfile.Name = UserName;
				}

				currentProfile.Save();
	
				// Runs after Save, so the sprite is assigned after the profile is stored and
				// listeners are notified with a complete profile.
				LoadUserImage();

				isReady = true;
				isLoggedIn = true;

				resultCallback(new LoginResult { Profile = currentProfile });
			}
		}

		private void LoadUserImage()
		{
			if(currentProfile != null && UserImage != null)
			{
				currentProfile.UserSprite = UserImage;
				Social.SocialService.CallProfileUpdated(currentProfile);
			}
		}

		/// <summary>
		/// Logout from the game network.
		/// </summary>
		public void Logout()
		{
			Debug.Log("LocalUserService.Logout() - " + (currentProfile != null ? currentProfile.ToString() : "No profile"));
			isReady = false;
			isLoggedIn = false;
			// The stored installation id is kept, so the next Login returns the same user.
			currentProfile = null;
		}

		public void Invite(Dictionary<String, String> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
			// Always fails. Callers should check the error callback, because the result callback
			// is never invoked.
			if(errorCallback != null)
			{
				errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
			}
		}

		public void Share(Dictionary<String, String> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
			if(errorCallback != null)
			{
				errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
			}
		}

		public void Rename(String name, Action<String> resultCallback, Action<ServiceError> errorCallback)
		{
			// Requires a prior Login. After Logout, currentProfile is null.
			currentProfile.Name = name;
			currentProfile.Save();

			if(resultCallback != null)
			{
				resultCallback(name);
			}

			Social.SocialService.CallProfileUpdated(currentProfile);
		}

		/// <summary>
		/// Load promotion data to the client.
		/// </summary>
		void Promotion.IPromotionService.LoadPromotions(SoftwareStore store, Action<Promotion.PromotionResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// Refetches when the cache is 60 seconds old, empty or for another store, and serves the
			// cached list otherwise. An empty download therefore refetches on every call.
			if((DateTime.Now - promotionUpdated).TotalSeconds >= 60 || promotionItems.Count == 0 || promotionItems[0].Store != store)
			{
				GetPromotionData(store, resultCallback, errorCallback);
			}
			else
			{
				if(resultCallback != null)
				{
					resultCallback(new Promotion.PromotionResult { promos = promotionItems.ToArray() });
				}
			}
		}

		/// <summary>
		/// How many promotions are available.
		/// </summary>
		int Promotion.IPromotionService.Count
		{
			get
			{
				return promotionItems.Count;
			}
		}

		/// <summary>
		/// Returns promotion item by index.
		/// </summary>
		/// <param name="index">Promotion item index.</param>
		Promotion.PromotionItem Promotion.IPromotionService.GetPromotionItem(int index)
		{
			// Out-of-range indices yield null instead of throwing.
			if(index >= 0 && index < promotionItems.Count)
			{
				return promotionItems[index];
			}
			return null;
		}

		/// <summary>
		/// By type.
		/// </summary>
		Promotion.PromotionItem[] Promotion.IPromotionService.GetPromotionItems(Promotion.PromotionItemType type)
		{
			var items = new List<Promotion.PromotionItem>();
			foreach(var item in promotionItems)
			{
				if(item.Type == type)
				{
					items.Add(item);
				}
			}

			return items.ToArray();
		}

		private void GetPromotionData(SoftwareStore store, Action<Promotion.PromotionResult> resultCallback, Action<ServiceError> errorCallback)
		{
			var www = new WWW(PromotionUrl);
			this.StartCoroutine(GetDataEnumerator(www, store, resultCallback, errorCallback));
		}

		private IEnumerator GetDataEnumerator(WWW www, SoftwareStore store, Action<Promotion.PromotionResult> resultCallback, Action<ServiceError> errorCallback)
		{
			yield return www;

			if(www != null && String.IsNullOrEmpty(www.error) && www.text != null)
			{
				// A successful request with an empty body is reported as a connection error, not
				// as an empty promotion list.
				if(!String.IsNullOrEmpty(www.text) && www.bytesDownloaded > 0)
				{
					var jsonString = www.text;
					try
					{
						var data = JsonUtility.FromJson<Promotion.PromotionData>(jsonString);

						// The old list is cleared only after parsing succeeds, so bad JSON leaves
						// the previous promotions intact.
						promotionItems.Clear();
						promotionUpdated = DateTime.Now;

						foreach(var item in data.promos)
						{
							// Only promotions for the requesting store are kept. A different store
							// on a later call replaces the cache.
							if(item.Store == store)
							{
								promotionItems.Add(item);
							}
						}

						if(resultCallback != null)
						{
							resultCallback(new Promotion.PromotionResult { promos = promotionItems.ToArray() });
						}
					}
					catch (Exception ex)
					{
						if(errorCallback != null)
						{
							errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.InvalidJSONContent, ErrorMessage = "Invalid response: " + ex.Message });
						}
					}
				}
				else
				{
					if(errorCallback != null)
					{
						errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.UnableToConnectToDatabase, ErrorMessage = "Response string was empty or null ptr." });
					}
				}

			}
			else
			{
				var errorMsg = (!String.IsNullOrEmpty(www.error))?  www.error : "Server response error.";
				if(errorCallback != null)
				{
					errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.UnableToConnectToDatabase, ErrorMessage = errorMsg });
				}
			}
		}
	}
}

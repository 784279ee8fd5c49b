/*
 * Persistent singleton that starts every service, runs login and refreshes the inventory on a
 * timer. Awake keeps the first instance across scene loads, subscribes to the purchase service's
 * init events, then initializes the social, cloud, purchase, gamer, promotion and news services on
 * this GameObject; any later copy destroys itself. Start finds an ILoginController on the same
 * object, initializes it and polls once a second until it reports login time, then launches login.
 * A successful login starts a repeating inventory update every InventoryTimer seconds. The economy
 * is saved when the app is paused.
 */
using UnityEngine;

namespace EldeTo
{
    public class ServiceManager : MonoBehaviour
    {
        // Inventory properties
        private bool InventoryUpdateRunning = false;
        private ILoginController loginController;

        public static ServiceManager Instance { get; private set; }
        [Header("Inventory updated on every (seconds)")]
        public int InventoryTimer = 15;

        private void OnDestroy()
        {
            // Only the kept instance subscribed in Awake, so only it unsubscribes; duplicates
            // never touched the events.
            if (Instance == this)
            {
                BaseService<Purchase.IPurchaseService>.InitializeFailed -= PurchaseService_InitializeFailed;
                BaseService<Purchase.IPurchaseService>.InitializeSucceeded -= PurchaseService_InitializeSucceeded;
            }
        }

        private void Awake()
        {
            Debug.Log("ServiceManager.Awake()");
			if (Instance == null)
			{
				Instance = this;
				DontDestroyOnLoad(gameObject);
				// Subscribing before InitServices means a purchase service that reports its result
				// during initialization is still heard.
				BaseService<Purchase.IPurchaseService>.InitializeFailed += PurchaseService_InitializeFailed;
				BaseService<Purchase.IPurchaseService>.InitializeSucceeded += PurchaseService_InitializeSucceeded;
				// Social Service
				BaseService<Social.ISocialService>.InitServices(gameObject);
				// Cloud Service
				BaseService<Cloud.ICloudService>.InitServices(gameObject);
				// Purchase Service
				BaseService<Purchase.IPurchaseService>.InitServices(gameObject);
				// Gamer Service
				BaseService<Gamer.IGamerService>.InitServices(gameObject);
				// Promotion Service
				BaseService<Promotion.IPromotionService>.InitServices(gameObject);
				// News service
				BaseService<News.INewsService>.InitServices(gameObject);
			}
			else
			{
				// The whole GameObject goes, so a duplicate's components never initialize a second
				// set of services.
				Destroy(gameObject);
			}
        }

        private void Start()
        {
            Debug.Log("ServiceManager.Start()");
            StartLoginProcess();
        }

        private void StartLoginProcess()
        {
            Debug.Log("ServiceManager.StartLoginProcess()");
            // Without a login controller on this object neither the login polling nor the
            // inventory timer is started from here.
            loginController = GetComponent<ILoginController>();
            if (loginController != null)
            {
                loginController.Initialize();
                InvokeLoginProcess();
            }
        }

        public void OpenLoginDialog()
        {
            Debug.Log("ServiceManager.OpenLoginDialog()");
            // Relies on loginController having been found in Start.
            LaunchLoginProcess();
        }

        private void LaunchLoginProcess()
        {
			Debug.Log("ServiceManager.LaunchLoginProcess()");
			loginController.LaunchLoginProcess((success) =>
            {
				if (success)
				{
					Debug.Log("ServiceManager.StartLoginProcess() - success");
					StartInventoryUpdate();
				}
                else
				{
					Debug.Log("ServiceManager.StartLoginProcess() - failed");
				}
            });
        }

        private void InvokeLoginProcess()
        {
            Debug.Log("ServiceManager.InvokeLoginProcess()");
            // The first check runs after 1 s and then every second, until the controller reports
            // login time.
            InvokeRepeating("CheckLoggingTime", 1, 1);
        }
        private void CheckLoggingTime()
        {
            if (loginController.IsLoginTime())
            {
                // The poll is cancelled before launching, so login is launched only once from this
                // path.
                CancelInvoke("CheckLoggingTime");
                LaunchLoginProcess();
            }
        }

		// Purchase service
		private void PurchaseService_InitializeSucceeded(Purchase.IPurchaseService service)
		{
			Debug.Log("ServiceManager.PurchaseService_InitializeSucceeded() - service: " + service.ServiceName);
			// Now select Unity IAP service
			if (service.ServiceName == "UnityIAPService")
				BaseService<Purchase.IPurchaseService>.SelectService(service.ServiceName);
		}
		private void PurchaseService_InitializeFailed(ServiceError error)
		{
			Debug.Log("ServiceManager.PurchaseService_InitializeFailed() - reason: " + error.ErrorMessage);
		}

        // Inventory services

        /// <summary>
        /// Get InventoryPaused state
        /// </summary>
        public static bool InventoryPaused
        {
            get 
            {
                // With no manager, the inventory reads as paused and the setter is ignored.
                return Instance != null ? !Instance.InventoryUpdateRunning : true;
            }
            set
            {
                if (Instance != null)
                    Instance.InventoryUpdateRunning = !value;
            }
        }

        /// <summary>
        /// Start the Inventory updating...
        /// </summary>
        public void StartInventoryUpdate()
		{
            // The flag is set even when the timer already runs, so calling this after a pause
            // resumes updates without adding a second timer. With InventoryTimer 15 the first
            // update comes 15 s after the call and then every 15 s.
            InventoryUpdateRunning = true;
            if (!IsInvoking("UpdateInventory"))
			{
				Debug.Log("ServiceManager.StartInventoryUpdate()");
                InvokeRepeating("UpdateInventory", InventoryTimer, InventoryTimer);
			}
        }

        /// <summary>
        /// Stop the Inventory updating...
        /// </summary>
        public void StopInventoryUpdate()
		{
            // Clearing the flag as well as cancelling means a tick already queued does nothing.
            InventoryUpdateRunning = false;
            if (IsInvoking("UpdateInventory"))
			{
				Debug.Log("ServiceManager.StopInventoryUpdate()");
                CancelInvoke("UpdateInventory");
			}
        }

        private void UpdateInventory()
        {
            // Skipped while InventoryPaused is set.
            if (InventoryUpdateRunning)
                Inventory.UpdateState();
        }

        void OnApplicationPause(bool pause)
        {
            // Saving happens only when the app goes into the background, not when it resumes.
            if (pause)
            {
                // Save Economy
                Economy.EconomyService.Save();
            }
        }
    }
}

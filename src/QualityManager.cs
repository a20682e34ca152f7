/*
 * Works out rough device quality scores for CPU and screen resolution. The score comes from the
 * platform and, on Android, the device model or screen width, and is cached on first access or
 * when the component wakes. Awake also stores the CPU score in PlayerPrefs and switches the GUI
 * theme resolution to "SD" when the score is 50 or less.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour
{
		/// <summary>
		/// Set once CalculateQuality has run. Until then each property triggers the calculation.
		/// </summary>
		private static bool calculated = false;
		
		private static  int cpuQuality;
		
		public static int CPUQuality {
			get {
				if(!calculated)
				{
					CalculateQuality();	
				}
				return cpuQuality;
			}
		}
		
		private static int gpuQuality;
		public static int GPUQuality {
			get {
				if(!calculated)
				{
					CalculateQuality();	
				}
				return gpuQuality;
			}
		}
		
		private static int screenReselutionQuality;
		
		public static int ScreenReselutionQuality {
			get {
				if(!calculated)
				{
					CalculateQuality();	
				}
				return screenReselutionQuality;
			}
		}
		
		public static void CalculateQuality()
		{
			setupCPUQuality();
			setupGPUQuality();
			setupScreenReselutionQuality();
			calculated = true;
		}
		
		public static void SaveQuality()
		{
			PlayerPrefs.SetInt("DeviceCPUQuality", cpuQuality);
			PlayerPrefs.Save();
			// The iPhone score is fixed at 50, so iPhones always get "SD". The listed Android
			// scores are all above 50.
			if (cpuQuality <= 50) {
				PlayerPrefs.SetString("gui_theme_reselution", "SD");
				PlayerPrefs.Save();
			}
			
			
		}
		
		private static int setupCPUIPhone()
		{
			return 50;
		}
		
		private static int setupScreenIPhone()
		{
			return 100;
		}
		
		
		private static int setupCPUAndroid()
		{
			string devicemodel = SystemInfo.deviceModel;
			// Matches SystemInfo.deviceModel exactly, including the manufacturer prefix. Models
			// not listed get 100.
			switch (devicemodel) {
			case "samsung GT-N8013":
				return 60;
			case "HTC HTC One X":
				return 80;
			case "asus Nexus 7":
				return 100;
			case "samsung GT-I9100":
				return 100;
			default :
				return 100;
			}
			
		}
		
		private static int setupScreenAndroid()
		{
			// Uses Screen.width only, e.g. a width of 800 falls in the 640 to 1024 band and scores
			// 40.
			if (Screen.width < 640) {
				return 5;
			} else if (Screen.width < 1025) {
				return 40;
			} else {
				return 60;
			}
		}
		
		
		private static void setupCPUQuality()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				cpuQuality = setupCPUIPhone();
			} else if (Application.platform == RuntimePlatform.Android) {
				cpuQuality = setupCPUAndroid();
			} else {
				cpuQuality = 100;
			}
		}
		
		private static void setupGPUQuality()
		{
			
		}
		
		
		private static void setupScreenReselutionQuality()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				screenReselutionQuality = setupScreenIPhone();
			} else if (Application.platform == RuntimePlatform.Android) {
				screenReselutionQuality = setupScreenAndroid();
			} else {
				screenReselutionQuality = 100;
			}
		}
		
		/// <summary>
		/// Recalculates even if a property has already done so, then stores the result.
		/// </summary>
		private void  Awake()
		{
			CalculateQuality();
			SaveQuality();	
		}
	
}

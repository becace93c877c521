// Stand-in for the Android ad plug-in (SA_Singleton, AndroidAdMobController): no network. Once set
// up, a load succeeds at once and raises OnInterstitialLoaded; showing a loaded ad raises
// OnInterstitialOpened.
public class SA_Singleton<T> where T : class, new() {
	static T one;
	// One instance, kept across levels.
	public static T Instance => one ?? (one = new T());
	public static T instance => Instance;
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController> {
	public bool IsInited;
	public string interstitialUnitId;
	public bool interstitialLoaded;
	public int interstitialsShown;
	public event System.Action OnInterstitialLoaded = delegate { };
	public event System.Action OnInterstitialOpened = delegate { };

	public void Init(string bannerId, string interstitialId) {
		IsInited = true;
		interstitialUnitId = interstitialId;
	}
	public void SetInterstisialsUnitID(string id) => interstitialUnitId = id;
	public void LoadInterstitialAd() {
		if(!IsInited)
			return;
		interstitialLoaded = true;
		OnInterstitialLoaded();
	}
	public void ShowInterstitialAd() {
		if(!interstitialLoaded)
			return;
		interstitialLoaded = false;
		interstitialsShown++;
		OnInterstitialOpened();
	}
}

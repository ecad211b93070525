/*
 * Logs every banner, interstitial, prestitial and general ad event that MmediaAdAgent raises while
 * this component is enabled. Awake keeps the object alive across scene loads and calls
 * MmediaAd.Instance(). OnEnable subscribes one private handler per static event, and OnDisable
 * removes exactly the same set, so a disabled or destroyed listener is no longer referenced by
 * those static events. Each handler writes a Debug.Log line prefixed with the type name only when
 * _debug is true, and the failure handlers also append the error text they receive.
 */
using UnityEngine;

public class MmediaAdListener : MonoBehaviour {
	//Toggle this to enable event debugging
	private bool _debug = true; 

	private void Awake () {
		// DontDestroyOnLoad keeps this listener and its subscriptions alive when scenes change, so
		// ad events are still logged after a load.
		DontDestroyOnLoad(this);
		
		MmediaAd.Instance();
	}
	
	/// <summary>
	/// Unity calls OnEnable after Awake and again on every re-enable, so handlers are added here
	/// rather than in Awake to pair with the removals in OnDisable.
	/// </summary>
	private void OnEnable () {
		//Banner Listeners
		MmediaAdAgent.OnReceiveAd += OnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen += OnPresentScreen;
		MmediaAdAgent.OnDismissScreen += OnDismissScreen;
		MmediaAdAgent.OnLeaveApplication += OnLeaveApplication;

		//Interstitial Listeners
		MmediaAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
		MmediaAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
		MmediaAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;

		//Prestitial Listeners
		MmediaAdAgent.OnReceiveAdPrestitial += OnReceiveAdPrestitial;
		MmediaAdAgent.OnFailedToReceiveAdPrestitial += OnFailedToReceiveAdPrestitial;
		MmediaAdAgent.OnPresentScreenPrestitial += OnPresentScreenPrestitial;
		MmediaAdAgent.OnDismissScreenPrestitial += OnDismissScreenPrestitial;
		MmediaAdAgent.OnLeaveApplicationPrestitial += OnLeaveApplicationPrestitial;
		
		//General Firesides
		MmediaAdAgent.OnAdShown += OnAdShown;
		MmediaAdAgent.OnAdHidden += OnAdHidden;
	}
	
	/// <summary>
	/// Every += in OnEnable has a matching -= here; a handler added there and not removed here
	/// would stay attached to the static event and be invoked after this object is gone.
	/// </summary>
	private void OnDisable () {
		//Banner Listeners
		MmediaAdAgent.OnReceiveAd -= OnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen -= OnPresentScreen;
		MmediaAdAgent.OnDismissScreen -= OnDismissScreen;
		MmediaAdAgent.OnLeaveApplication -= OnLeaveApplication;

		//Interstitial Listeners
		MmediaAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		MmediaAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		MmediaAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;

		//Prestitial Listeners
		MmediaAdAgent.OnReceiveAdPrestitial -= OnReceiveAdPrestitial;
		MmediaAdAgent.OnFailedToReceiveAdPrestitial -= OnFailedToReceiveAdPrestitial;
		MmediaAdAgent.OnPresentScreenPrestitial -= OnPresentScreenPrestitial;
		MmediaAdAgent.OnDismissScreenPrestitial -= OnDismissScreenPrestitial;
		MmediaAdAgent.OnLeaveApplicationPrestitial -= OnLeaveApplicationPrestitial;

		//General Firesides
		MmediaAdAgent.OnAdShown -= OnAdShown;
		MmediaAdAgent.OnAdHidden -= OnAdHidden;
	}

	///<summary>
	///
	/// LISTENERS
	/// 
	///</summary>

	#region BANNER EVENTS
	private void OnReceiveAd () {
		// With _debug false the handler does nothing, so the subscriptions have no visible effect.
		if (_debug) {
			Debug.Log(GetType() + " - OnReceiveAd() Fired.");
		}
	}
	
	/// <summary>
	/// The err string is appended as given, and a null err simply adds nothing after the colon.
	/// </summary>
	private void OnFailedToReceiveAd (string err) {
		if (_debug) {
			Debug.Log(GetType() + " - OnFailedToReceiveAd() Fired. Error: " + err);
		}
	}
	
	private void OnPresentScreen () {
		if (_debug) {
			Debug.Log(GetType() + " - OnPresentScreen() Fired.");
		}
	}
	
	private void OnDismissScreen () {
		if (_debug) {
			Debug.Log(GetType() + " - OnDismissScreen() Fired.");
		}
	}
	
	private void OnLeaveApplication () {
		if (_debug) {
			Debug.Log(GetType() + " - OnLeaveApplication() Fired.");
		}
	}
	#endregion

	#region INTERSTITIAL EVENTS
	/// <summary>
	/// Interstitial handlers follow the banner pattern; only the event name in the log line
	/// differs.
	/// </summary>
	private void OnReceiveAdInterstitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnReceiveAdInterstitial() Fired.");
		}
	}
	
	private void OnFailedToReceiveAdInterstitial (string err) {
		if (_debug) {
			Debug.Log(GetType() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err);
		}
	}
	
	private void OnPresentScreenInterstitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnPresentScreenInterstitial() Fired.");
		}
	}
	
	private void OnDismissScreenInterstitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnDismissScreenInterstitial() Fired.");
		}
	}
	
	private void OnLeaveApplicationInterstitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnLeaveApplicationInterstitial() Fired.");
		}
	}
	#endregion

	#region PRESTITIAL EVENTS
	/// <summary>
	/// Prestitial handlers repeat the same logging pattern with their own event names.
	/// </summary>
	private void OnReceiveAdPrestitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnReceiveAdPrestitial() Fired.");
		}
	}
	
	private void OnFailedToReceiveAdPrestitial (string err) {
		if (_debug) {
			Debug.Log(GetType() + " - OnFailedToReceiveAdPrestitial() Fired. Error: " + err);
		}
	}
	
	private void OnPresentScreenPrestitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnPresentScreenPrestitial() Fired.");
		}
	}
	
	private void OnDismissScreenPrestitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnDismissScreenPrestitial() Fired.");
		}
	}
	
	private void OnLeaveApplicationPrestitial () {
		if (_debug) {
			Debug.Log(GetType() + " - OnLeaveApplicationPrestitial() Fired.");
		}
	}
	#endregion

	#region GENERAL EVENTS
	/// <summary>
	/// The general events log without any format suffix in the message.
	/// </summary>
	private void OnAdShown () {
		if (_debug) {
			Debug.Log(GetType() + " - OnAdShown() Fired.");
		}
	}
	
	private void OnAdHidden () {
		if (_debug) {
			Debug.Log(GetType() + " - OnAdHidden() Fired.");
		}
	}
	#endregion
}

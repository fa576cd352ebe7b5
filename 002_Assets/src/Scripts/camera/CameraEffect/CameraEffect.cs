using UnityEngine;

/// <summary>
/// This object is an effect that is added to the camera and will modify the position/orientation
/// until it expires after the specified time.
/// </summary>
public abstract class CameraEffect {
	
	/// <summary>
	/// Get the expiration date of this effect. When Time.time is larger than this value
	/// the effect is deleted.
	/// </summary>
	/// <value>The expiration date.</value>
	public float expirationDate {
		get {
			return _expirationDate;
		}
		set {
			_expirationDate = value;
		}
	}
	private float _expirationDate = 0f;
	
	/// <summary>
	/// Gets the time left (i.e. expirationDate-Time.time).
	/// If the getter is set with a value x, the expiration date is set to x+Time.time.
	/// </summary>
	/// <value>The time.</value>
	public float time {
		get {
			// This uses scaled Time.time. Setting time to 2 at Time.time 10 gives expirationDate
			// 12, and at 12.5 the time left is -0.5.
			return expirationDate-Time.time;
		}
		set {
			_expirationDate = Time.time+value;
		}
	}
	
	/// <summary>
	/// Whether this instance is initialized.
	/// </summary>
	/// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
	public bool initialized {
		get {
			return _initialized;
		}
		private set {
			_initialized = value;
		}
	}
	private bool _initialized = false;
	
	/// <summary>
	/// Gets a value indicating whether this effect is expired.
	/// This is equivalent to Time.time-expirationDate > 0
	/// </summary>
	/// <value><c>true</c> if this instance is expired; otherwise, <c>false</c>.</value>
	public bool isExpired {
		get {
			// Expiry is strict, so an effect added with time 0 is still applied in the frame it
			// was added.
			return time < 0;
		}
	}
	
	// Methods
	protected virtual void Init(CameraController camera) {
		// Overrides must call base.Init, or initialized stays false. Init then reruns on every
		// Apply, and RemoveEffect and ClearEffects skip Done.
		initialized = true;
	}
	/// <summary>
	/// Init is lazy on the first Apply. Overrides should call base.Apply before using initialized
	/// state.
	/// </summary>
	public virtual void Apply(CameraController camera) {
		if (!initialized) {
			Init(camera);
		}
	}
	public virtual void Done(CameraController camera) {}
}

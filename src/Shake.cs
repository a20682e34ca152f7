using UnityEngine;

/// <summary>
/// Moves the object's local position along a random closed spline around its starting point, then
/// puts it back when the time runs out unless it loops.
/// </summary>
public class Shake : MonoBehaviour
{
	
		private CatmullRomSplines shakeSpline;
		private Vector3 orginalPosition;
		public float shakeTime = 1;
		public float shakeAmount;
		public float speed = 1;
		private float totalElapsedShakeTime = 0;
		private float elapsedShakeTime = 0;
		public Space shakeSpace = Space.World;
		private Vector3 shakeVec;
		private bool isLooping = false;

		//create the spline for a random shake
		//create some random points on the spline 
		//then add in the begin position to the end so its smooth and loops
		void createShakeSpline ()
		{
				shakeSpline = new CatmullRomSplines ();
				Vector3 firstPos = Vector3.zero;
				for (int i = 0; i < 20; i++) {
						float xPos = Random.Range (-1.0f, 1.0f);
						float yPos = Random.Range (-1.0f, 1.0f);
						float zPos = Random.Range (-1.0f, 1.0f);
						Vector3 randomPos = new Vector3 (xPos, yPos, zPos);
						if (i == 0) {
								firstPos = randomPos;
						}
						shakeSpline.AddPoint (randomPos);
				}
		
				// The closing point repeats the first random point, so the path returns to where it
				// began and the shake loops smoothly.
				shakeSpline.AddPoint (firstPos);	
		}
	
		// Use this for initialization
		void Start ()
		{
				if (shakeSpline == null) {
						createShakeSpline ();
				}
		
				orginalPosition = transform.localPosition;
		}
	
		// Update is called once per frame
		void Update ()
		{
				// A floor of 0.1 s keeps the division below from using zero or negative time.
				shakeTime = Mathf.Max (shakeTime, .1f);
				// The spline clock runs at speed times real time, but the end check uses real time
				// only.
				elapsedShakeTime += (Time.deltaTime * speed);
				totalElapsedShakeTime += Time.deltaTime;
		
				if (totalElapsedShakeTime > shakeTime) {
						if (!isLooping) {
								transform.localPosition = orginalPosition;
								enabled = false;
								return;
						} else {
								totalElapsedShakeTime = 0;
						}
				}
		
				// The spline phase wraps at shakeTime, so time stays within 0 to 1.
				if (elapsedShakeTime > shakeTime) {
						elapsedShakeTime = 0;
				}
		
				float time = elapsedShakeTime / shakeTime;
				// The spline result overwrites shakeVec, so the direction passed in to DoShake has
				// no effect on the motion.
				shakeSpline.GetInterpolatedPoint (time, out shakeVec);
		
				shakeVec.x *= shakeAmount;
				shakeVec.y *= shakeAmount;
				shakeVec.z *= shakeAmount;

				transform.localPosition = orginalPosition + shakeVec;

		}

		/// <summary>
		/// Makes a new random path each time and records the current position as the point to shake
		/// around.
		/// </summary>
		public void DoShake (float amount, float speed, float time, bool isLooping, Vector3 shakeVec)
		{
				createShakeSpline ();
				enabled = true;
				shakeAmount = amount;
				this.shakeVec = shakeVec;
				// Speed is multiplied by time, so by default the spline cycles once per second of
				// real time, whatever the duration. For example time 2 with speed 1 gives 2, which
				// is 2/2 = 1 cycle per second.
				this.speed = speed * time;
				shakeTime = time;
				this.isLooping = isLooping;
				orginalPosition = transform.localPosition;
				elapsedShakeTime = 0;
				totalElapsedShakeTime = 0;
		}
	
		/// <summary>
		/// Apply a shake event to a game object
		/// </summary>
		/// <param name="target">GameObject to shake</param>
		/// <param name="amount">This will be the max distance the GameObject will shake position</param>
		/// <param name="speed">This will be applied to the time (1 is normal, .5 is half the original time, 2 is twice as fast, etc)</param>
		/// <param name="time">How long the shake event will take before stopping</param>
		/// <param name="isLooping">If this is true the shake event will run indefinitly.</param>
		/// <param name="shakeVec">Direction the GameObject will shake</param>
		public static void DoShake (GameObject target, float amount, float speed, float time, bool isLooping, Vector3 shakeVec)
		{
				Shake shake = target.GetComponent<Shake> ();
				// A shake that is still running is not restarted; a disabled, finished one gets
				// reused.
				if (shake != null && shake.enabled) {
						return;
				}
		
				if (shake == null) {
						shake = target.AddComponent<Shake> ();
				}
		
				shake.DoShake (amount, speed, time, isLooping, shakeVec);
		}
	
		/// <summary>
		/// Apply a shake event to a game object
		/// </summary>
		/// <param name="target">GameObject to shake</param>
		/// <param name="amount">This will be the max distance the GameObject will shake position</param>
		/// <param name="speed">This will be applied to the time (1 is normal, .5 is half the original time, 2 is twice as fast, etc)</param>
		/// <param name="time">How long the shake event will take before stopping</param>
		/// <param name="isLooping">If this is true the shake event will run indefinitly.</param>
		/// <param name="shakeVec">Direction the GameObject will shake</param>
		public static void DoShake (Component target, float amount, float speed, float time, bool isLooping, Vector3 shakeVec)
		{
				Shake shake = target.GetComponent<Shake> ();
				if (shake != null && shake.enabled) {
						return;
				}
		
				if (shake == null) {
						shake = target.gameObject.AddComponent<Shake> ();
				}
		
				shake.DoShake (amount, speed, time, isLooping, shakeVec);
		}

}

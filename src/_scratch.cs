namespace Racing { public class Vehicle : UnityEngine.MonoBehaviour {} public class Race : UnityEngine.MonoBehaviour {} }

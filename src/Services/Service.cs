/*
 * Base for services that record a running or stopped state, set by StartUp and ShutDown, with
 * empty update, GUI and pause hooks.
 */
using UnityEngine;

namespace Services {
	public abstract class Service {
		
		public enum SrvState {
			Undefined,
			Running,
			Stoped
		}
		
		public SrvState srvState;
		
		public virtual void StartUp() {
			srvState = SrvState.Running;
		}
		
		public virtual void ShutDown() {
			srvState = SrvState.Stoped;
		}
		
		public virtual void Update() { }
		
		public virtual void DrawUnityGUI() { }
		
		public virtual void OnApplicationPause(bool pause) { }
	}
}

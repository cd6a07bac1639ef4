using UnityEngine;

namespace DRAVOLIN{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
		public bool isPersistant;

		private static object _lock = new object();
		protected static T _instance = null;

		public Singleton(){}


		public static T instance {
			get {
				lock(_lock){
					// Unity's bool check also treats a destroyed instance as missing, so a fresh
					// one is found or created.
					if(!_instance){
						//search the loaded scene objects and find instance
						_instance = (T)FindObjectOfType(typeof(T));
						if(_instance == null){
							//no instance was found, so one is created
							GameObject go = new GameObject("_" + typeof(T).ToString());
							_instance = go.AddComponent<T>(); // object is added to scene
							go.SendMessage("SingletonInstanceCreated", SendMessageOptions.DontRequireReceiver);
						}
					}
					return _instance;
				}
			}
		}

        public static bool HasInstance()
        {
            return (_instance != null);
        }

		// For persistent singletons, the Awake function destroys this game object
		// if another game object already holds the instance.
		// Otherwise the current game object becomes the instance and, when it has
		// no parent, is kept across scenes.
		void Awake () {
			PersistantCheck();
		}

		void OnDestroy () {
			// Only the live instance clears the field; a destroyed duplicate leaves it set.
			if(_instance == this as T){
				_instance = null;
			}
		}

		protected void PersistantCheck(){
			if(isPersistant){
				gameObject.name = "_Persistant" + typeof(T).ToString();
				if(_instance){
					// Compares game objects, so an object already holding the instance keeps
					// itself.
					if(_instance.gameObject.GetInstanceID() != gameObject.GetInstanceID()){
						Destroy(gameObject);
					}
				}else{
					// DontDestroyOnLoad applies only to root objects, so child singletons stay
					// scene-bound.
					if(transform.parent == null){
						DontDestroyOnLoad(gameObject);
					}
					_instance = gameObject.GetComponent<T>();
					SendMessage("SingletonInstanceCreated", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}

/*
 * Drives a small per-frame state machine. On the first Update it unloads unused assets and sets a
 * deadline one second later. Once scene time reaches that deadline, it loads _nextScene once and
 * then does nothing.
 */
using UnityEngine;

public class LoadMenu : MonoBehaviour {
	
	public string _nextScene;
	
	private enSTATES _state;
	private float _timeToGo;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(_state){
		case enSTATES.STATE_LIMBO:
			Resources.UnloadUnusedAssets();
			// The one-second wait before loading is measured on Time.timeSinceLevelLoad, so it
			// counts from the start of the current scene.
			_timeToGo = Time.timeSinceLevelLoad + 1.0f;
			_state = enSTATES.STATE_UNLOADING;
			break;
		case enSTATES.STATE_UNLOADING:
			
			if(Time.timeSinceLevelLoad >= _timeToGo){
				Application.LoadLevel(_nextScene);
				_state = enSTATES.STATE_LOADING_NEXT_SCENE;
			}
			
			break;
		case enSTATES.STATE_LOADING_NEXT_SCENE:
		{
			break;
		}
		}
	}
	
	
	enum enSTATES
	{
		STATE_LIMBO,
		STATE_UNLOADING,
		STATE_LOADING_NEXT_SCENE
	}
}

/*
 * Keeps its GameObject alive across scene loads, and does nothing each frame.
 */
using Bones2D;
using UnityEngine;

public class SceneTest : MonoBehaviour {

	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}

	void Update () {
		
	}
}

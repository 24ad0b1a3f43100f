/*
 * Attaching this component has no effect, because both methods are empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class TacoDragToAddFood : MonoBehaviour
{

	void Start()
	{

	}


	void Update()
	{

	}
}

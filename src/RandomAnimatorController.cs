/*
 * Every timeDelay seconds from Start, cross-fades the animator with no blend into a randomly
 * chosen state named by a number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Tools;

public class RandomAnimatorController : MonoBehaviour {

	[SerializeField]private Animator myAnimator;
    public float timeDelay = 8f;
    public int maxAnimCount = 5;

	void StartRandomAnimation(){
		// The integer Random.Range excludes the upper bound, so with maxAnimCount 5 the state
		// names are "1" to "4".
		int idNum = Random.Range (1, maxAnimCount);
		myAnimator.CrossFade (idNum.ToString (), 0.0f);
	}

	IEnumerator UpdateAnimation(){
		while (true) {
			StartRandomAnimation ();
			yield return new WaitForSeconds (timeDelay);
		}
	}
		
	void Start(){
		StartCoroutine (UpdateAnimation ());
	}
}

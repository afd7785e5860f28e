/*
 * Floats the score text up to world Y 2 and back over one second, then destroys it. The static
 * sequence refers to the most recently woken block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ScoreBlock : MonoBehaviour {

    public Transform TextTransform;

    public static Sequence mysequence;
    void Awake () {
        mysequence = DOTween.Sequence();
        mysequence.Insert(0f, TextTransform.DOMoveY(2f, 0.5f));
        mysequence.SetLoops(2, LoopType.Yoyo);
        StartCoroutine(Wait1Second(mysequence));
    }

    IEnumerator Wait1Second(Sequence sequence)
    {
        yield return new WaitForSeconds(1);
        Destroy(TextTransform.gameObject);
        sequence.Kill();
    }
}

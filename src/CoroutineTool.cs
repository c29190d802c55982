/*
 * Runs a coroutine on one lazily created runner object and calls the optional callback after the
 * routine ends.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CoroutineTool
{
    private static CoroutineRunner runner;

    public static void DoCoroutine(IEnumerator routine, Action callback = null)
    {
        if (runner == null)
            runner = new GameObject("CoroutineTool").AddComponent<CoroutineRunner>();
        runner.StartCoroutine(Run(routine, callback));
    }

    private static IEnumerator Run(IEnumerator routine, Action callback)
    {
        // Yielding the enumerator runs it as a nested coroutine and resumes only once it finishes.
        yield return routine;
        if (callback != null)
            callback();
    }
}

// Stand-in for the third-party asset AsyncAwaitUtil: WaitForUpdate and GetAwaiter for the engine's yield instructions.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class WaitForUpdate : YieldInstruction { }

public sealed class SimpleCoroutineAwaiter : INotifyCompletion
{
    private readonly int _kind;
    private readonly float _seconds;

    internal SimpleCoroutineAwaiter(int kind, float seconds) { _kind = kind; _seconds = seconds; }

    public bool IsCompleted => false;
    public void GetResult() { }
    public void OnCompleted(Action continuation) => EngineHost.Await(_kind, _seconds, continuation);
}

public static class IEnumeratorAwaitExtensions
{
    public static SimpleCoroutineAwaiter GetAwaiter(this WaitForUpdate instruction) => new SimpleCoroutineAwaiter(0, 0f);
    public static SimpleCoroutineAwaiter GetAwaiter(this WaitForSeconds instruction) => new SimpleCoroutineAwaiter(1, instruction._seconds);
    public static SimpleCoroutineAwaiter GetAwaiter(this WaitForEndOfFrame instruction) => new SimpleCoroutineAwaiter(2, 0f);
}

/*
 * A yield instruction for one login attempt: a coroutine that yields it waits until Data, Error or
 * UserCanceled is set. Setup clears all three for the next attempt.
 */
using ElriVex.Command;
using UnityEngine;

namespace ElriVex.Auth
{
    public class AuthResult : CustomYieldInstruction
    {
        public AuthData Data { get; internal set; }

        public string Error { get; internal set; }

        public bool UserCanceled { get; internal set; }

        public override bool keepWaiting => Data == null && Error == null && !UserCanceled;

        public void Setup()
        {
            Data = null;
            Error = null;
            UserCanceled = false;
        }
    }
}

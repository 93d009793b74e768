/*
 * Device login bridge. Its result holds AuthData.Device() from the moment it is constructed. Its
 * refresh, login and sign-out coroutines only yield a single null. It registers with the type code
 * "dv".
 */
using System.Collections;
using ElriVex.Command;
using UnityEngine;

namespace ElriVex.Auth
{
    public class DeviceAuthBridge : AuthBridge
    {
        public DeviceAuthBridge() : base(Gen.AuthType.DEVICE)
        {
            _result.Data = AuthData.Device();
        }

        public override IEnumerator RefreshAuthToken()
        {
            yield return null;
        }

        public override IEnumerator TryLogin()
        {
            yield return null;
        }

        public override IEnumerator SignOut()
        {
            yield return null;
        }
        
        public override FRegistrationInfo FillRegistrationInfo()
        {
            return new FRegistrationInfo("dv");
        }
    }
}

using System.Collections;
using UnityEngine;

public sealed class ZALVATIAGameCenterSingleton : MonoSingletonAuto<ZALVATIAGameCenterSingleton>
{
    /// <summary>
    /// Signs the local user in and ends when the answer comes, or once timeout seconds pass. A
    /// negative timeout waits for the answer alone.
    /// </summary>
    public IEnumerator InitGameCenterAsync(float timeout)
    {
        bool answered = false;
        Social.localUser.Authenticate(delegate(bool success) { answered = true; });

        float timer = 0f;
        while (!answered && (timeout < 0f || timer < timeout))
        {
            timer += Time.deltaTime;
            yield return null;
        }
    }
}

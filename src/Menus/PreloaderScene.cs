/*
 * Waits frame by frame until the FMOD "Master Bank" has loaded, then starts loading the
 * "Disclaimer" scene asynchronously.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using UnityEngine.SceneManagement;

namespace MideLix.CosplayCafe.Menus
{
    public class PreloaderScene : MonoBehaviour
    {
        private IEnumerator Start()
        {
            while(!RuntimeManager.HasBankLoaded("Master Bank"))
                {
                    yield return null;
                }

            SceneManager.LoadSceneAsync("Disclaimer");
        }
    }
}

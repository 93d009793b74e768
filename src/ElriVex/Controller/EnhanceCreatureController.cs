/*
 * Plays a power-up sequence on the creature details panel as one coroutine. It starts particle
 * emission and the animator trigger, then fades the hiddable objects out over interfaceFadeTime
 * seconds with their buttons disabled. It turns the creature through a full 360 degrees over
 * creatureRotationTime and fades the objects back in before re-enabling the buttons. Emission then
 * stops and the effect object is hidden two seconds later. The fades and rotation use
 * Time.realtimeSinceStartup, so they ignore Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using ElriVex.Component;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Controller
{
    public class EnhanceCreatureController : MonoBehaviour
    {
        public Animator enhanceAnim;
        public CreatureDetailsPanel panel;
        public GameObject enhanceFx;
        public List<GameObject> hiddable;
        public RotateCreatureComponent rotateComp;
        public float creatureRotationTime = 10;
        public float interfaceFadeTime = 5;

        public void StartPowerUp()
        {
            // The effect is placed at sightPlaceholder, so without one nothing plays.
            if (panel.sightPlaceholder == null) return;
            SmartCoroutine.Start(this, ShowEnhance());
        }

        IEnumerator ShowEnhance()
        {
            enhanceFx.transform.position = panel.sightPlaceholder.transform.position;
            enhanceFx.SetActive(true);

            foreach (var particleSystem in enhanceFx.GetComponentsInChildren<ParticleSystem>())
            {
                var emission = particleSystem.emission;
                emission.enabled = true;
            }
            enhanceAnim.SetTrigger("PoWerUp");

            float startTime = Time.realtimeSinceStartup;
            
            hiddable.ForEach(h => {
                Button b = h.GetComponent<Button>();
                if (b != null) {
                    b.enabled = false;    
                }
            });
            // Alpha falls linearly from 1 to 0; with interfaceFadeTime 5, after 2 s percent is 0.4
            // and alpha 0.6. The loop can end short of exactly 0, so alpha is set to 0 afterwards.
            while (Time.realtimeSinceStartup - startTime <= interfaceFadeTime)
            {
                var deltaTime = Time.realtimeSinceStartup - startTime;
                var percent = deltaTime / interfaceFadeTime;
                hiddable.ForEach(h => h.SetAlpha(1- percent));
                yield return null;
            }
            hiddable.ForEach(h => h.SetAlpha(0));
            
            // Called once the interface is hidden and before the rotation starts.
            panel.OnCreatureClick();

            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < creatureRotationTime)
            {
                var deltaTime = Time.realtimeSinceStartup - startTime;
                // Angle grows linearly; with the default 10 s, 2.5 s in gives 90 degrees.
                rotateComp.SetAngle (360 * deltaTime / creatureRotationTime);
                yield return null;
            }

            startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime <= interfaceFadeTime)
            {
                var deltaTime = Time.realtimeSinceStartup - startTime;
                var percent = deltaTime / interfaceFadeTime;
                hiddable.ForEach(h => h.SetAlpha(percent));
                yield return null;
            }
            // Final alpha of 1 covers the last frame the loop may miss, and only then are the
            // buttons turned back on.
            hiddable.ForEach(h => h.SetAlpha(1));
            hiddable.ForEach(h => {
                Button b = h.GetComponent<Button>();
                if (b != null) {
                    b.enabled = true;    
                }
            });

            // Turning off emission stops new particles while those already alive carry on;
            // WaitForSeconds then waits two scaled seconds before the object is hidden.
            foreach (var particleSystem in enhanceFx.GetComponentsInChildren<ParticleSystem>())
            {
                var emission = particleSystem.emission;
                emission.enabled = false;
            }

            yield return new WaitForSeconds (2f);
            enhanceFx.SetActive(false);
        }
    }
}

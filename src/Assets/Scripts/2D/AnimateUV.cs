/*
 * Scrolls the main texture of a material every frame. When ui is set, the material comes from a UI
 * graphic; otherwise it comes from a renderer. The offset grows with the real time since startup,
 * scaled separately on each axis.
 */
using UnityEngine.UI;

namespace Assets.Scripts._2D
{
    using UnityEngine;

    public class AnimateUV : MonoBehaviour
    {
        private Material material_;

        public bool ui;

        public float UVTime = 3;

        public float UVTime2 = 3;

        // Use this for initialization
        private void Start()
        {
            if (this.ui)
            {
                this.material_ = this.GetComponent<MaskableGraphic>().material;
            }
            else
            {
                this.material_ = this.GetComponent<Renderer>().material;
            }

        }

        // Update is called once per frame
        private void Update()
        {
            // The offset is absolute, not accumulated: with UVTime 3 at 2 seconds, the U offset is
            // 6, and Time.timeScale has no effect.
            this.material_.SetTextureOffset("_MainTex",
                new Vector2(Time.realtimeSinceStartup * this.UVTime, Time.realtimeSinceStartup * this.UVTime2));
        }
    }
}

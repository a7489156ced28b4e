/*
 * Fades a renderer's material alpha in or out over FadeTime seconds with a coroutine. Execute runs
 * once and picks the direction from Type. Each coroutine calls Finish before its first step, so
 * the collection sees the event as done while the fade is still running.
 */
using System;
using System.Collections;
using UnityEngine;

public class FadeEvent : ComicPanelEvent {
    #region Fields

    public Renderer Renderer;
    public FadeType Type;
    public float FadeTime = 2f;
    #endregion Fields

    #region Public Methods

    public enum FadeType { FADE_IN, FADE_OUT }

    public override void Execute() {
        if (Started) {
            return;
        }
        Started = true;

        switch (this.Type) {
            case FadeType.FADE_IN:
                this.FadeIn();
                break;
            case FadeType.FADE_OUT:
                this.FadeOut();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }


    public void FadeIn() {
        StartCoroutine(this.fadeIn(2f));
    }


    public void FadeOut() {
        StartCoroutine(this.fadeOut());
    }

    #endregion Public Methods

    #region Private Methods

    private IEnumerator fadeOut() {
        this.Finish();

        while (true) {
            // Renderer.material gives this renderer its own material instance, so renderers that
            // share the asset are not affected.
            Material Material = this.Renderer.material;
            Color color = Material.GetColor("_Color");
            // Alpha drops by deltaTime/FadeTime each frame. With FadeTime 2 at 60 fps it falls
            // about 0.0083 per frame, so a full fade from 1 takes about 2 seconds.
            color.a -= (Time.deltaTime * 1f) / this.FadeTime;
            // Alpha is clamped at zero and the loop stops once it reaches zero.
            if (color.a <= 0f) {
                color.a = 0f;
            }
            Material.SetColor("_Color", color);
            if (color.a <= 0f) {
                break;
            }
            // The loop resumes after the current frame has rendered, taking one step per frame.
            yield return new WaitForEndOfFrame();
        }
    }


    private IEnumerator fadeIn(float time = 2f) {
        this.Finish();
        
        while (true) {
            Material Material = this.Renderer.material;
            Color color = Material.GetColor("_Color");
            // Alpha rises by the same per-frame step and is clamped at 1; a material already at 1
            // stops after one pass.
            color.a += (Time.deltaTime * 1f) / this.FadeTime;
            if (color.a >= 1f) { color.a = 1f; }
            Material.SetColor("_Color", color);
            if (color.a >= 1f) {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    #endregion Private Methods
}

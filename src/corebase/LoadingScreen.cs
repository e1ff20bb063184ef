/*
 * Holds the progress value of a loading screen, driven by its three animation callbacks: starting
 * the in animation resets progress to zero, finishing it tells the kernel the screen has been
 * shown, and starting the out animation clears the menu reference. AddProgress and SetProgress
 * change the value and call RefreshProgressUI, an empty hook that subclasses override to draw it.
 */
using zaltanix.core.model.player;
using zaltanix.kernel;
using zaltanix.ui;
using zaltanix.user;
using Zenject;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Other;
using Zaltanix.Core.Game.Utils;
using Zaltanix.RPG.Stats;
using zaltanix.coreserver.controllers;
using UnityEngine;
using Zaltanix.Lang;
using Zaltanix.Messaging;

namespace zaltanix.corebase
{
    public class LoadingScreen : MonoBehaviour
    {
        [Inject] protected Kernel _kernel;
        public float progress { get; protected set; }
        public BasicMenu loadingMenu { get; protected set; }

        public virtual void OnInAnimationStart()
        {
            progress = 0;
            RefreshProgressUI();
        }

        public virtual void OnInAnimationFinish()
        {
            _kernel.MarksLoadingScreenAsShown();
        }

        public virtual void OnOutAnimationStart()
        {
            loadingMenu = null;
        }

        public void AddProgress(float newProgress)
        {
            progress += newProgress;
            RefreshProgressUI();
        }

        public void SetProgress(float newProgress)
        {
            progress = newProgress;
            RefreshProgressUI();
        }

        protected virtual void RefreshProgressUI()
        {
        }
    }
}

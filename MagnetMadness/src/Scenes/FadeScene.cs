/*
 * A base scene that covers itself with an opaque black layer at z-order 9999, fades it out on
 * entering and fades it back in on leaving. A subclass sets _disableNextOutroFade to skip one exit
 * fade; OnExit clears the flag after using it.
 */
using CocosSharp;

namespace MagnetMadness.Scenes
{
    public class FadeScene : CCScene
    {
        private CCLayerColor _fadeLayer;
        private float _fadeDuration;
        protected bool _disableNextOutroFade;

        public FadeScene(CCGameView gameView, float duration) : base(gameView)
        {
            // It starts fully opaque, so the scene is hidden until OnEnter's fade-out runs.
            _fadeLayer = new CCLayerColor( CCColor4B.Black ) { Opacity = 255 };
            _fadeDuration = duration;
            AddLayer(_fadeLayer, 9999);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _fadeLayer.RunAction(new CCFadeOut(_fadeDuration));
        }

        public override void OnExit()
        {
            base.OnExit();
            if (_disableNextOutroFade)
            {
                _disableNextOutroFade = false;
                return;
            }
            _fadeLayer.RunAction(new CCFadeIn(_fadeDuration));
        }
    }
}

/*
 * Result screen that fills its VS and info sub-panels from GameplayResultData and plays a win or
 * lose sound. PostGameplayManager calls FillSelf first, and Start then uses the stored data, so
 * that order matters. A full-screen collider lets one tap skip the info panel animation. The
 * collider is also disabled when that animation finishes.
 */
using Zenmetor.Localization;
using UnityEngine;
using Game;

public class PostGameplayScreen : MonoBehaviour
{
     // panels
    public UIPanel VSPanel;
 
    public UIPanel CurrencyPanel;
    
    // sub-panels
    public PostGameplayVSInfoPanel VSInfoPanel;
    public PostGameplayInfoPanel InfoPanel;
    
    public BoxCollider FullScreenCollider;

    public UISprite SplashSprite;
    private float? SplashSpriteStep;

    public ButtonHelper RestartButton;
    public UILabel RestartPriceLabel;

    public ButtonHelper NextButton;

    // result data
    private GameplayResultData _grData;
    public PostGameplayBikes3D _bikesAnimation;

	void Start ()
    {        
		// _bikesAnimation is optional; without it, only the panels are filled.
		if(null!=_bikesAnimation)
			_bikesAnimation.FillSelf(_grData);

        // subpanels
        VSInfoPanel.FillSelf(_grData);
        InfoPanel.FillSelf(_grData.CurrencyData, OnAnimationFinished);
        
        RateMeContent.NeedToShowAfterGameplay(_grData.playerWin);
        
        var screenHandler = Env.play.exclusions.Get<Game.UI_PostRaceScreenHandler>();
        if(screenHandler != null)
            screenHandler.onShow();
    }

    void Awake()
    {
        FullScreenCollider.gameObject.GetComponent<ButtonHelper>().SetOnTapDelegate(OnTap);
        SplashSprite.gameObject.SetActive(false);
        NextButton.SetFlowType(Game.UIElement.POST_RACE_NEXT);
    }

    void OnTap()
    {
        // Disabling the collider makes the skip act only once.
        FullScreenCollider.enabled = false;
        InfoPanel.ShowImmediate();
    }

    void StartSplash()
    {
        SplashSprite.gameObject.SetActive(true);
        SplashSpriteStep = 0.0f;
        DoSplash();
    }

    /// <summary>
    /// The sprite fades in at 7 alpha per second until the step reaches 1, then fades out at 1 per
    /// second with alpha equal to 2 minus the step. Once the step passes 2, the sprite hides and
    /// the step is cleared. The fade in therefore takes about 0.14 s and the fade out about 1 s.
    /// </summary>
    void DoSplash()
    {
        if (!SplashSpriteStep.HasValue)
            return;

        if (SplashSpriteStep < 1.0f)
        {
            SplashSpriteStep += Time.deltaTime * 7.0f;
            SplashSprite.color = new Color(1.0f, 1.0f, 1.0f, SplashSpriteStep.Value);
        }
        else
        {
            SplashSpriteStep += Time.deltaTime * 1.0f;
            SplashSprite.color = new Color(1.0f, 1.0f, 1.0f, (2.0f - SplashSpriteStep.Value));
        }

        if (SplashSpriteStep != null && SplashSpriteStep > 2f)
        {
            SplashSprite.gameObject.SetActive(false);
            SplashSpriteStep = null;
        }
    }

    void Update ()
    {
        DoSplash();
    }

    void OnAnimationFinished()
    {
        FullScreenCollider.enabled = false;
    }

    public void FillSelf(GameplayResultData grData, PostGameplayBikes3D bikesAnimation)
    {
        _grData = grData;
        _bikesAnimation = bikesAnimation;
        MonoSingleton<GUISounds>.Instance.Play(grData.playerWin ? GUISounds.Sounds.WinRace : GUISounds.Sounds.LoseRace);
    }
}

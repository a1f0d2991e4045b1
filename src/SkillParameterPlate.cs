/*
 * Shows one trick's grades as a row of step markers, plus the current and next rank and the score
 * for the rank. Init stores the trick and calls Update. Unity then calls Update every frame. Each
 * call reads the player's current-or-default grade and whether it is purchased, and rebuilds the
 * plate only when either has changed. Before purchase, the first grade is marked as next. After
 * purchase, the steps are split into before-current, current, next and after-next, and the labels
 * show the next rank and its score gain. InitStep then colours each step's child objects.
 */
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Плашка уровней и очков скилла
/// </summary>
public class SkillParameterPlate : MonoBehaviour
{
    public UILabel ParameterNewValueLabel;
    public UILabel ParameterOldValueLabel;
    public UISprite ParameterRankArrow;

    public Transform[] Steps;

    public UILabel ScoringLabel;

    /// <summary>
    /// The trick whose grades fill the steps. Only Init sets it, so Update must not run before
    /// Init.
    /// </summary>
    private Game.TrickRef _trickRef;

    /// <summary>
    /// _trickGradeRef is the grade read in the latest Update. _oldTrickGradeRef is the grade the
    /// plate was last built for, and Update compares the two by reference.
    /// </summary>
    private Game.TrickGradeRef _trickGradeRef;
    private Game.TrickGradeRef _oldTrickGradeRef;

    private bool _purchased;
    /// <summary>
    /// Nullable, so that before the first rebuild there is no value, and the early return in Update
    /// cannot fire.
    /// </summary>
    private bool? _oldPurchased;

    // ------------------------------------------------------------------------
    void Awake()
    {
    }

    public void Init(Game.TrickRef trickRef)
    {
        _trickRef = trickRef;

        // Clearing the old grade makes Update's comparison fail for any non-null grade. The plate
        // is then rebuilt for the new trick even when the purchase flag has not changed.
        _oldTrickGradeRef = null;

        Update();
    }

    // ------------------------------------------------------------------------
    void Update()
    {
        _trickGradeRef = Env.play.info.GetTrickCurrentOrDefaultGrade(_trickRef);
        
        _purchased = Game.PurchaseState.Purchased == Env.play.info.GetTrickGradePurchaseState(_trickGradeRef);

        // Skips the rebuild when both the grade and the purchase flag match what the plate was
        // last built from. Without this check, labels and step colours would be reset every frame.
        if (_oldTrickGradeRef == _trickGradeRef && _oldPurchased.HasValue && _oldPurchased.Value == _purchased)
            return;

        _oldPurchased = _purchased;
        _oldTrickGradeRef = _trickGradeRef;

        if (_purchased)
            ReinitPlateForPurchased();
        else
            ReinitPlateForNoPurchased();
    }

    // ------------------------------------------------------------------------
    void ReinitPlateForNoPurchased()
    {
        string str = Strings.GetParticularString("Skill shop screen", "SCORE: {0}");
        string txt = _trickRef.grades[0].scoring.ToString();
        ScoringLabel.text = string.Format(str, txt);

        // Steps is indexed by grade, so it needs at least as many entries as the trick has grades.
        // With only the first grade as the next step, every later grade is greyed.
        InitStep(Steps[0], _trickRef.grades[0], StepType.Next);
        
        for ( int i = 1; i < _trickRef.grades.Count; i++ )
        {
		    InitStep(Steps[i], _trickRef.grades[i], StepType.AfterNext);
        } 

        ParameterOldValueLabel.text = string.Empty;
        // Before any purchase there is no old rank, and rank 1 is offered as the next one.
        ParameterNewValueLabel.text = Strings.GetParticularString("First skill step num", "1");

        ParameterNewValueLabel.gameObject.SetActive(true);
        ParameterRankArrow.gameObject.SetActive(true);
     }

    // ------------------------------------------------------------------------
    void ReinitPlateForPurchased()
    {
        // stepType moves through the enum as the loop goes. Example with 4 grades and the current
        // grade at index 1: step 0 is BeforeCurrent, step 1 is Current, step 2 is Next, and step 3
        // is AfterNext.
        StepType stepType = StepType.BeforeCurrent;
        
        int currentIndex = 0;
       
		for ( int i = 0; i < _trickRef.grades.Count; i++ )
        {
		    if (_trickRef.grades[i] == _trickGradeRef)
            {
                stepType = StepType.Current;
                currentIndex = i;
            }

            InitStep(Steps[i], _trickRef.grades[i], stepType);

            if (stepType == StepType.Current)
                stepType = StepType.Next;
            else if (stepType == StepType.Next)
                stepType = StepType.AfterNext;
        } 

        string str = Strings.GetParticularString("Skill shop screen", "SCORE: {0}");
        // If no grade matches the current one, every step stays BeforeCurrent and currentIndex
        // stays 0. The rank and score then come from the first grade.
        string txt = _trickRef.grades[currentIndex].scoring.ToString();

        int nextIndex = currentIndex + 1;

        ParameterOldValueLabel.text = (currentIndex + 1).ToString();

        // At the last grade there is no next rank, so the new-rank label and arrow are hidden and
        // no gain is added to the score.
        if (nextIndex > _trickRef.grades.Count - 1)
        {
            ParameterNewValueLabel.gameObject.SetActive(false);
            ParameterRankArrow.gameObject.SetActive(false);
        }
        else
        {
            ParameterNewValueLabel.text = (nextIndex + 1).ToString();
            ParameterNewValueLabel.gameObject.SetActive(true);
            ParameterRankArrow.gameObject.SetActive(true);

            // Appends the score gain to the next grade after an NGUI green colour tag. Example:
            // scorings 100 and 150 give "100[00FF00]+50".
            txt = txt + "[00FF00]+" + (_trickRef.grades[nextIndex].scoring - _trickRef.grades[currentIndex].scoring).ToString();
        }

        ScoringLabel.text = string.Format(str, txt);
     }

    enum StepType
    {
        BeforeCurrent,
        Current,
        Next,
        AfterNext,
    }

    private void InitStep(Transform stepParent, Game.TrickGradeRef grade, StepType stepType)
    {
        GameObject green = stepParent.FindChild("Green").gameObject;
        UILabel label = stepParent.FindChild("StepScore").gameObject.GetComponent<UILabel>();

        // Next turns on the "Green" child and gives a black score label. AfterNext greys the
        // label. BeforeCurrent and Current use a white label with the green child hidden. The step
        // needs children named "Green" and "StepScore".
        if( stepType == StepType.AfterNext )
        {
            green.SetActive(false);
            label.color = Color.gray;
        }
        else if (stepType == StepType.Next)
        {
            green.SetActive(true);
            label.color = Color.black;
        }
        else
        {
            green.SetActive(false);
            label.color = Color.white;
        }

        label.text = grade.scoring.ToString();
    }
}

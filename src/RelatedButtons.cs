/*
 * Drives the press, hold, release and finish animation of a group of Button objects from one
 * Stylus, so that only one button in the group reacts at a time. Update is called every frame with
 * a Stage.UpdateEventArgs. It finds or keeps one button to process, steps that button through
 * GoingDown, Selected, Finalizing and Done using its Phase, and sets every other button in the
 * group to follow it. When no button is being processed, each button runs its own appear or settle
 * animation instead. Clicks reach listeners through the button's own RaiseOnClickEvent and then
 * the group's OnClickEvent. The end of the finalize animation is reported through ButtonDoneEvent.
 * Listeners may call Remove or Reset while Update is running, so Update checks membership again
 * after raising a click.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives a set of behaviours involving one or more buttons. Updates the button
/// phase and state so it behaves correctly.
/// </summary>
public class RelatedButtons
{
    /// <summary>
    /// Event data passed to OnClickEvent handlers, holding the button that was clicked.
    /// </summary>
    public class ButtonSelectedEventArgs : System.EventArgs
    {
        Button m_button;

        public ButtonSelectedEventArgs(Button button)
        { m_button = button; }

        public Button GetSelectedButton()
        { return m_button; }
    }

    /// <summary>
    /// Event data passed to ButtonDoneEvent handlers, holding the button whose Finalizing phase has
    /// just reached its minimum.
    /// </summary>
    public class ButtonDoneEventArgs : System.EventArgs
    {
        Button m_button;

        public ButtonDoneEventArgs(Button button)
        { m_button = button; }

        public Button GetDoneButton()
        { return m_button; }
    }

    ///////////////////////////
    // INTERNAL DATA
    ///////////////////////////

    public float InitializationAnimTime
    {
        get { return m_fInitializationAnimTime; }
        set { m_fInitializationAnimTime = value; }
    }

    public float GoingDownAnimTime
    {
        get { return m_fGoingDownAnimTime; }
        set { m_fGoingDownAnimTime = value; }
    }

    public float FinalizationAnimTime
    {
        get { return m_fFinalizationAnimTime; }
        set { m_fFinalizationAnimTime = value; }
    }

    public float NormalizationTime
    {
        get { return m_fNormalizationAnimTime; }
        set { m_fNormalizationAnimTime = value; }
    }

    public float HoldDownToSelectTime
    {
        get { return m_fHoldDownToSelectTime; }
        set { m_fHoldDownToSelectTime = value; }
    }

    public List<Button> AllButtonsList
    {
        get { return m_allButtonsList; }
        // Assigning a new list does not clear m_btnLastDown, m_btnDone or m_btnLastClick; only
        // Remove and Reset clear those references.
        set { m_allButtonsList = value; }
    }

    ///////////////////////////
    // EVENTS
    ///////////////////////////

    public event System.EventHandler OnClickEvent
    {
        // Group-level click listeners are called after the clicked button's own RaiseOnClickEvent,
        // with a ButtonSelectedEventArgs as the event data.
        add { m_btnOnClickEvent += value; }
        remove { m_btnOnClickEvent -= value; }
    }

    public event System.EventHandler ButtonDoneEvent
    {
        add { m_btnDoneEvent += value; }
        remove { m_btnDoneEvent -= value; }
    }

    ///////////////////////////
    // PROTECTED DATA
    ///////////////////////////

    static protected int ms_count = 0;
    /// <summary>
    /// Polled on every Update for IsDown, PosX and PosY; it is the only input source for the group.
    /// </summary>
    protected Stylus m_stylus = null;
    /// <summary>
    /// Set once a button has been held for HoldDownToSelectTime. While it is non-null, Update keeps
    /// processing that button without searching under the pointer.
    /// </summary>
    protected Button m_btnLastDown = null;
    /// <summary>
    /// Set both when a click is raised and when the finalize animation finishes. While it is
    /// non-null, SafeRaiseOnClickEvent does nothing.
    /// </summary>
    protected Button m_btnDone = null;
    /// <summary>
    /// The first button found under the current press. Until the stylus is lifted, a different
    /// button under the pointer is ignored, so sliding from one button onto another cannot start a
    /// second press.
    /// </summary>
    protected Button m_btnLastClick = null;
    /// <summary>
    /// Set when a press lands on no button, or when a held button is released or dragged off early.
    /// While it is set, the pointer counts as up, so moving onto a button cannot start a press. It
    /// clears when the stylus is lifted.
    /// </summary>
    protected bool m_bClickAndMiss = false;

    /// <summary>
    /// Durations passed as the length argument to Phase.Increment and Phase.Decrement. Appear,
    /// press, finalize and settle animations each use their own duration.
    /// </summary>
    protected float m_fInitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.Default;
    protected float m_fGoingDownAnimTime = Global.Consts.UI.Button.GoingDownAnimTime.Default;
    protected float m_fFinalizationAnimTime = Global.Consts.UI.Button.FinalizationAnimTime.Default;
    protected float m_fNormalizationAnimTime = Global.Consts.UI.Button.NormalizationAnimTime.Default;
    /// <summary>
    /// Time the pointer must stay down before the press latches into m_btnLastDown. It is compared
    /// against Phase.Value multiplied by m_fGoingDownAnimTime.
    /// </summary>
    protected float m_fHoldDownToSelectTime = Global.Consts.UI.Button.HoldDownToSelectTime.Default;

    /// <summary>
    /// List order decides which button FindButtonAtPoint returns when buttons overlap, because the
    /// first match wins.
    /// </summary>
    protected List<Button> m_allButtonsList = new List<Button>();

    // Events
    private System.EventHandler m_btnOnClickEvent = null;
    private System.EventHandler m_btnDoneEvent = null;

    ///////////////////////////
    // PROTECTED FUNCTIONS
    ///////////////////////////

    public RelatedButtons(Stylus stylus)
    { m_stylus = stylus; }


    /// <summary>
    /// Duplicates are not checked. A button added twice is visited twice in each Update loop.
    /// </summary>
    public void Add(Button button)
    { m_allButtonsList.Add(button); }

    /// <summary>
    /// Clearing the tracked references stops Update from driving a button that has left the group.
    /// The Contains checks after RaiseOnClickEvent rely on handlers calling this method.
    /// </summary>
    public void Remove(Button button)
    {
        m_allButtonsList.Remove(button);

        if (m_btnLastDown == button)
        { m_btnLastDown = null; }

        if (m_btnDone == button)
        { m_btnDone = null; }

        if (m_btnLastClick == button)
        { m_btnLastClick = null; }
    }

    /// <summary>
    /// The button that was latched down is left in GoingDown at phase 1 rather than snapped to
    /// Normal. With no processed button, the next Update lowers it over NormalizationAnimTime. All
    /// other buttons go straight to Normal at phase 0.
    /// </summary>
    public void Reset()
    {
        foreach (Button btn in m_allButtonsList)
        {
            if (btn != m_btnLastDown)
            {
                btn.Phase.Value = 0.0f;
                btn.TransitionState = Button.ETransitionState.Normal;
            }
            else
            {
                btn.Phase.Value = 1.0f;
                btn.TransitionState = Button.ETransitionState.GoingDown;
            }
        }

        // m_bClickAndMiss is not cleared here. A press that already missed keeps blocking until
        // the stylus is lifted.
        m_btnLastDown = null;
        m_btnDone = null;
        m_btnLastClick = null;
    }

    /// <summary>
    /// Fires a click from code only when no button in the group is already done and this button is
    /// resting in Normal. This prevents a second click while another button is finishing or
    /// pressed.
    /// </summary>
    public void SafeRaiseOnClickEvent(Button selectedButton)
    {
        if(m_btnDone == null && selectedButton.TransitionState == Button.ETransitionState.Normal )
        {
            RaiseOnClickEvent(selectedButton);
        }
    }

    public void RaiseOnClickEvent(Button selectedButton)
    {
        // m_btnDone is assigned before any handler runs, so handlers calling GetDoneButton already
        // see this button.
        m_btnDone = selectedButton;

        selectedButton.RaiseOnClickEvent();

        if (m_btnOnClickEvent != null)
        {
            System.EventArgs eventArgs = new ButtonSelectedEventArgs(selectedButton);
            m_btnOnClickEvent(this, eventArgs);
        }
    }

    /// <summary>
    /// Raised only from the Finalizing case in Update, once the processed button's phase reaches
    /// its minimum.
    /// </summary>
    private void RaiseOnButtonDoneEvent(Button doneButton)
    {
        if (m_btnDoneEvent != null)
        {
            System.EventArgs eventArgs = new ButtonDoneEventArgs(doneButton);
            m_btnDoneEvent(this, eventArgs);
        }
    }

    public Button GetDoneButton()
    { return m_btnDone; }

    /// <summary>
    /// Forwards to whichever button last clicked or finished. It does nothing when there is none.
    /// </summary>
    public void RaiseManualActionEvent()
    {
        if(m_btnDone != null)
        { m_btnDone.RaiseManualActionEvent(); }
    }

    /// <summary>
    /// Returns the first listed button whose area contains the point, or null when no button does.
    /// </summary>
    public Button FindButtonAtPoint(int nPosX, int nPosY)
    {
        foreach (Button btn in m_allButtonsList)
        {
            if( btn.IsPointWithinArea(nPosX, nPosY) )
            {
                return btn;
            }
        }

        return null;
    }

    /// <summary>
    /// Processes one frame. First it decides which button, if any, to drive. Then it advances that
    /// button's state machine. Last, it syncs or animates all the other buttons. e must be a
    /// Stage.UpdateEventArgs, because its delta time is read without a null check.
    /// </summary>
    public void Update(object sender, System.EventArgs e)
    {
        Stage.UpdateEventArgs ue = e as Stage.UpdateEventArgs;
        float fDeltaTime = ue.GetDeltaTime();

        // A latched button takes priority, so a held or finishing button keeps being processed
        // even when the pointer is no longer over it.
        Button btnToProcess = m_btnLastDown;

        // If no button was already pressed when the event started perform a search for a button
        // that might be clicked on
        bool bIsPointerDown = m_stylus.IsDown;
        // After a miss the press is treated as released for this frame. This keeps a search from
        // starting when the pointer slides onto a button.
        if (m_bClickAndMiss)
            bIsPointerDown = false;


        // A search happens only when nothing is latched and the pointer counts as down. This is
        // the path a fresh press takes before it reaches the hold threshold.
        if( btnToProcess == null && bIsPointerDown == true )
        {
            Button btnAtPoint = FindButtonAtPoint(m_stylus.PosX, m_stylus.PosY);

            if(btnAtPoint != null)
            {
                // Only the button first pressed in this touch can be picked up again on later
                // frames. A press that starts on A and slides onto B is ignored for B.
                if(m_btnLastClick == null || m_btnLastClick == btnAtPoint)
                {
                    m_btnLastClick = btnAtPoint;
                    
                    // Buttons still in Initial or Appearing cannot be pressed. They are tracked as
                    // m_btnLastClick but are not processed.
                    if(btnAtPoint.TransitionState != Button.ETransitionState.Initial &&
                       btnAtPoint.TransitionState != Button.ETransitionState.Appearing )
                    {
                        btnToProcess = btnAtPoint;
                    }
                }
            }

            // A press on empty space blocks button activation for the rest of this touch.
            if(btnAtPoint == null)
            { m_bClickAndMiss = true; }
        }

        // Lifting the stylus ends the touch, so the next press may pick any button again.
        if (!m_stylus.IsDown)
        {
            m_btnLastClick = null;
            m_bClickAndMiss = false;
        }

        // When the pointer leaves the processed button, the press counts as released.
        // m_bClickAndMiss is cleared here so that the GoingDown case below can decide whether to
        // block again.
        if( btnToProcess != null &&
            !btnToProcess.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY) )
        {
            bIsPointerDown = false;
            m_bClickAndMiss = false;
        }

        if (btnToProcess != null)
        {
            switch (btnToProcess.TransitionState)
            {
                // A done button is left untouched until Reset or a Remove.
                case Button.ETransitionState.Done:
                    break;
                // A new press restarts the button's phase from 0 in GoingDown. The increment step
                // further below then starts filling it.
                case Button.ETransitionState.Normal:
                case Button.ETransitionState.Fading:
                    btnToProcess.TransitionState = Button.ETransitionState.GoingDown;
                    btnToProcess.Phase.Value = 0.0f;
                    break;
                // Release over the button finalizes it only when the press was latched, meaning it
                // was held for at least HoldDownToSelectTime. A release that is too early, or a
                // drag off the button, cancels the press instead.
                case Button.ETransitionState.GoingDown:

                    // If the pointer has been lifted over the button, finalize it
                    if (!bIsPointerDown &&
                        btnToProcess.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY) &&
                        m_btnLastDown != null)
                    {
                        btnToProcess.Phase.Value = 1.0f;
                        btnToProcess.TransitionState = Button.ETransitionState.Finalizing;

                        // The event has to be raised here so that the button does not disintegrate before the event
                        // appears, but the button may also manually deposit a final event before it disintegrates
                        RaiseOnClickEvent(btnToProcess);

                        // Not ideal, because RaiseOnClickEvent will call the OnButtonClick, which in many cases will 
                        // destroy the current btnToProcess and build a newone, resulting in a crash if we don't do this
                        if(!m_allButtonsList.Contains(btnToProcess) )
                        { btnToProcess = null; }
                    }
                    else if (!bIsPointerDown)
                    {
                        // Remove the button down, effectively resetting the button process
                        m_btnLastDown = null;
                        m_bClickAndMiss = true; // Otherwise the button would be instantly reactivated
                    }

                    break;
                // At full phase the button stays Selected while the pointer is down. Moving off
                // returns it to GoingDown and unlatches it. Releasing on it finalizes it without
                // resetting the phase, because the phase is already at max.
                case Button.ETransitionState.Selected:

                    if ( !btnToProcess.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY))
                    {
                    	btnToProcess.TransitionState = Button.ETransitionState.GoingDown;
                        m_btnLastDown = null;
                    }
                    else if (!bIsPointerDown)
                    {
                    	btnToProcess.TransitionState = Button.ETransitionState.Finalizing;

                        // The event has to be raised here so that the button does not disintegrate before the event
                        // appears, but the button may also manually deposit a final event before it disintegrates
                        RaiseOnClickEvent(btnToProcess);

                        // A click handler may have removed the button, so it is not touched after
                        // this point.
                        if(!m_allButtonsList.Contains(btnToProcess) )
                        { btnToProcess = null; }
                    }
                    break;
                // The finish animation lowers the phase from 1 over FinalizationAnimTime. At the
                // minimum the button becomes Done, is recorded as m_btnDone, and ButtonDoneEvent
                // fires once.
                case Button.ETransitionState.Finalizing:
                    btnToProcess.Phase.Decrement(fDeltaTime, m_fFinalizationAnimTime);
                    if (btnToProcess.Phase.IsAtMin())
                    {
                        btnToProcess.TransitionState = Button.ETransitionState.Done;
                        m_btnDone = btnToProcess;

                        RaiseOnButtonDoneEvent(btnToProcess);
                    }
                    break;
                default:
                    break;
            }

            // btnToProcess is null here if a click handler removed the button, so the phase step
            // and the surface update are skipped.
            if(btnToProcess != null)
            {
                // The phase grows only while the pointer is held on a GoingDown button. A released
                // or off-button press stops growing here.
                if (btnToProcess.TransitionState == Button.ETransitionState.GoingDown &&
                    !btnToProcess.Phase.IsAtMax() && bIsPointerDown)
                {
                    btnToProcess.Phase.Increment(fDeltaTime, m_fGoingDownAnimTime);

                    // Phase.Value times GoingDownAnimTime is the time held. For example, with
                    // GoingDownAnimTime 0.5 and HoldDownToSelectTime 0.2, the press latches once
                    // the phase reaches 0.4. It becomes Selected only when the phase reaches max.
                    if (btnToProcess.Phase.Value * m_fGoingDownAnimTime >= m_fHoldDownToSelectTime)
                    {
                        m_btnLastDown = btnToProcess;

                        if (btnToProcess.Phase.IsAtMax())
                        {
                            btnToProcess.TransitionState = Button.ETransitionState.Selected;
                        }
                    }
                }

                // The surface is refreshed after the state and phase changes so the button is
                // drawn in its new look this frame.
                btnToProcess.UpdateSurface();
            }
        }

        // Every other button either mirrors the processed button or, when there is none, runs its
        // own animation.
        foreach (Button btn in m_allButtonsList)
        {
            
            if (btn == btnToProcess)
            {
                continue;
            }
            // While one button is pressed, the others copy its phase. They fade while it goes
            // down, vanish while it finalizes, and show fully vanished or faded out once it is
            // done or selected.
            if( btnToProcess != null )
            {
                switch(btnToProcess.TransitionState)
                {
                    case Button.ETransitionState.Normal:
                    case Button.ETransitionState.Fading:
                    case Button.ETransitionState.GoingDown:
                    
                        btn.TransitionState = Button.ETransitionState.Fading;
                        btn.Phase.Value = btnToProcess.Phase.Value;
                        break;
                    
                    case Button.ETransitionState.Finalizing:
                        btn.TransitionState = Button.ETransitionState.Vanishing;
                        btn.Phase.Value = btnToProcess.Phase.Value;
                        break;
                    
                    case Button.ETransitionState.Done:
                        btn.TransitionState = Button.ETransitionState.Vanished;
                        btn.Phase.Value = 1.0f;
                        break;
                    
                    default:
                        btn.TransitionState = Button.ETransitionState.FadedOut;
                        btn.Phase.Value = 1.0f;
                        break;
                }
            }
            else
            {
                // With no processed button, each button animates independently from its own state.
                switch (btn.TransitionState)
                {
                    // Phase first counts through DelayBeforeAppearing. A zero or negative delay
                    // skips straight to Appearing.
                    case Button.ETransitionState.Initial:

                        if (!btn.Phase.IsAtMax() && btn.DelayBeforeAppearing > 0.0f)
                        {
                            btn.Phase.Increment(fDeltaTime, btn.DelayBeforeAppearing);
                        }
                        else
                        {
                            btn.TransitionState = Button.ETransitionState.Appearing;
                            btn.Phase.Value = 0.0f;
                        }

                        break;

                    // Appearing fills the phase over InitializationAnimTime, then rests in Normal
                    // at phase 0.
                    case Button.ETransitionState.Appearing:

                        btn.Phase.Increment(fDeltaTime, m_fInitializationAnimTime);

                        if (btn.Phase.IsAtMax())
                        {
                            btn.TransitionState = Button.ETransitionState.Normal;
                            btn.Phase.Value = 0.0f;
                        }
                        break;

                    // A button finalizing outside the pressed path still runs to Done. However, no
                    // done event is raised and m_btnDone is not set.
                    case Button.ETransitionState.Finalizing:

                        btn.Phase.Decrement(fDeltaTime, m_fFinalizationAnimTime);
                        if (btn.Phase.IsAtMin())
                        {
                            btn.TransitionState = Button.ETransitionState.Done;
                        }
                        break;
                    // A button finalized from outside (the buy-premium page's X and PayPal when
                    // the page is closed) stays done until the group is reset.
                    case Button.ETransitionState.Done:
                        break;
                    // Faded or partly pressed buttons drain back to Normal over
                    // NormalizationAnimTime. This is also how the button left in GoingDown by
                    // Reset recovers.
                    case Button.ETransitionState.Fading:
                    case Button.ETransitionState.GoingDown:

                        btn.Phase.Decrement(fDeltaTime, m_fNormalizationAnimTime);
                        if (btn.Phase.IsAtMin())
                        {
                            btn.TransitionState = Button.ETransitionState.Normal;
                        }
                        break;
                        
                    // Any other state, such as Normal, Selected, Vanishing, Vanished or FadedOut,
                    // snaps to Normal.
                    default:

                        btn.TransitionState = Button.ETransitionState.Normal;
                        break;
                }
            }
            btn.UpdateSurface();
        }
    }
}

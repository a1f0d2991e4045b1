/*
 * Creates and configures popup windows from a prefab. Every Create overload ends in one that
 * instantiates the prefab under the message-box parent and calls Init, which sizes the input
 * collider and the background and leaves the box hidden. Callers then add content under the centre
 * point, lay out up to four buttons, or register close callbacks. Close runs the close callback
 * and destroys the box; the close button and the notification buttons both end there.
 * CreateNotification packages all of this into a preset with two optional buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MessageBox : MonoBehaviour 
{
    public const float DEF_MESSAGEBOX_WIDTH = 1500.0f;
    public const float DEF_MESSAGEBOX_HEIGHT = 1000.0f;

    public const string DEF_MESSAGEBOX_TEXT = "";
    public const string DEF_MESSAGEBOX_CAPTION = "";
    public const Transform DEF_MESSAGEBOX_PARENT = null;
    public const bool DEF_MESSAGEBOX_MODAL = true;

    //New Notifications
    public const float DEF_NOTIFI_WIDTH = 1100.0f;
    public const float DEF_NOTIFI_HEIGHT = 750.0f;

    private const string MSGBOX_PREFAB_PATH = "Prefabs/Elements/MessageBox";
    private const string NOTIFI_PREFAB_PATH = "Prefabs/Elements/NotificationContent";

    public UILabel _caption;
    public UILabel _text;    
    public ButtonHelper _closeButton;    
    public MessageBoxBackground _background;
    public Transform _centerPoint;
    public Transform _buttonsOffset;

    private bool _needGrayBackground;
    private bool _visible;
    
    /// <summary>
    /// Defaults to 0.7, and is only stored and returned here through GrayBackgroundDensity.
    /// </summary>
    private float _defGrayBackgroundDensity = 0.7f;
    /// <summary>
    /// Starts as an empty delegate so that += and Close work even when no callback is registered.
    /// </summary>
    private Action _onCloseDelegate = delegate {};
    
    //New Notifications
    public BoxCollider WndCollider;
    
    #region Create
    public static MessageBox CreateNotification(string Caption, string Text, string Button1Text, Action Button1Action, string Button2Text, Action Button2Action, Action OnCloseAction)
    {        
        // Empty text and caption hide the box's own labels, because the notification prefab
        // carries its own caption and text.
        MessageBox mBox = Create(string.Empty, string.Empty, DEF_NOTIFI_WIDTH, DEF_NOTIFI_HEIGHT, true);

        GameObject go = mBox.AddPrefabFromResources(NOTIFI_PREFAB_PATH);        
        NotificationContent content = go.GetComponent<NotificationContent>();

        content.Caption.text = Caption;
        content.Text.text = Text;

        // A button shows only when it has both non-empty text and an action.
        if (Button1Action == null || string.IsNullOrEmpty(Button1Text))
        {
            content.Button1.gameObject.SetActive(false);          
            content.Button1Text.gameObject.SetActive(false);
        }
        else
        {
            content.Button1.gameObject.SetActive(true);
            content.Button1Text.gameObject.SetActive(true);
            // On click, the button action runs first; then Close runs OnCloseAction and destroys
            // the box.
            content.Button1.AddOnClickDelegate(delegate
                                                {
                                                    Button1Action();
                                                    mBox.Close();
                                                });
            content.Button1Text.text = Button1Text;
        }

        if (Button2Action == null || string.IsNullOrEmpty(Button2Text))
        {
            content.Button2.gameObject.SetActive(false);
            content.Button2Text.gameObject.SetActive(false);
        }
        else
        {
            content.Button2.gameObject.SetActive(true);
            content.Button2Text.gameObject.SetActive(true);
            content.Button2.AddOnClickDelegate(delegate
                                                {
                                                    Button2Action();
                                                    mBox.Close();
                                                });
            content.Button2Text.text = Button2Text;
        }
        mBox.CloseButtonEnable = false;
        // This replaces rather than adds, so OnCloseAction also fires after either button closes
        // the box. Null is allowed because Close checks for it.
        mBox.SetOnCloseDelegate(OnCloseAction);
        
        return mBox;
    }

    /// <summary>
    /// These overloads fill in defaults: empty text and caption, a size of 1500 by 1000, modal, and
    /// no parent.
    /// </summary>
    public static MessageBox Create()
    {
        return Create(DEF_MESSAGEBOX_TEXT, DEF_MESSAGEBOX_CAPTION);
    }

    public static MessageBox Create(string text, string caption)
    {
        return Create(text, caption, DEF_MESSAGEBOX_WIDTH, DEF_MESSAGEBOX_HEIGHT);
    }

    public static MessageBox Create(string text, string caption, bool isModal)
    {
        return Create(text, caption, DEF_MESSAGEBOX_WIDTH, DEF_MESSAGEBOX_HEIGHT, isModal);
    }

    public static MessageBox Create(string text, string caption, float width, float height)
    {
        return Create(text, caption, width, height, null, true);
    }

    public static MessageBox Create(string text, string caption, float width, float height, bool isModal)
    {
        return Create(text, caption, width, height, null, isModal);
    }

    public static MessageBox Create(string text, string caption, float width, float height, Transform parent, bool isModal)
    {
        // A missing parent is only logged; creation continues and the box is parented to null,
        // which is the scene root.
        if (null == UIMessages.GetMessageBoxesParent())
        {
            Debug.LogError("Error in MessageBox creating! UIManager not loaded!");
        }

        GameObject mBoxPrefab = Resources.Load(MSGBOX_PREFAB_PATH) as GameObject;

        if (null == mBoxPrefab)
        {
            Debug.LogError("MessageBox can't find own prefab");
            // Callers receive null when the prefab can't be loaded.
            return null;
        }
        GameObject g = Instantiate(mBoxPrefab) as GameObject;
        g.transform.parent = UIMessages.GetMessageBoxesParent();
        g.transform.localRotation = Quaternion.identity;
        g.transform.localPosition = Vector3.zero;
        // The transform is reset after reparenting so the box sits at the parent's origin at unit
        // scale, whatever the prefab holds.
        g.transform.localScale = Vector3.one;

        MessageBox messageBox = g.GetComponent<MessageBox>();
        messageBox.Init(text, caption, width, height, isModal);
        
        return messageBox;        
    }

    public float GrayBackgroundDensity
    {
        get { return _defGrayBackgroundDensity; }
        set { _defGrayBackgroundDensity = value; }
    }

    public bool IsNeedGrayBackground()
    {
        // This is true only for modal boxes, until RemoveBackgroundFully clears it.
        return _needGrayBackground;
    }

    private void Awake()
    {
        this.transform.localScale = Vector3.one;
    }

    public void Init(string text, string caption, float width, float height, bool isModal)
    {
        this.SetText(text);
        this.SetCaption(caption);
        
        if (isModal)
        {
            // Modal boxes stretch the collider over the whole active screen. Offsetting its centre
            // by the negative local position keeps it covering the screen even when the box itself
            // is shifted.
            gameObject.GetComponent<BoxCollider>().size = new Vector3(UIManager.ActiveScreenWidth, UIManager.ActiveScreenHeight, 1);
			gameObject.GetComponent<BoxCollider>().center = new Vector3(-transform.localPosition.x ,-transform.localPosition.y, 0);

            _needGrayBackground = true;
        }
        else
        {
			gameObject.GetComponent<BoxCollider>().center = Vector3.zero;
            // Non-modal boxes catch input only over their own width and height.
            gameObject.GetComponent<BoxCollider>().size = new Vector3(width, height, 1);
            _needGrayBackground = false;
        }

        // Sizes are rounded to whole units, so 1180.6 becomes 1181. Update is called directly so
        // the background matches before the next frame.
        _background.WndWidth = Mathf.RoundToInt(width);
        _background.WndHeight = Mathf.RoundToInt(height);
        _background.Update();
        WndCollider.transform.localScale = new Vector3(width, height, 1);
        
        // The close button runs Close, so it fires the close callback too.
        _closeButton.AddOnClickDelegate(Close);

        _visible = true;
        // Setting _visible to true first makes the setter see a change, so the GameObject is
        // always deactivated here. The box stays hidden until Visible is set to true.
        Visible = false;
    }

    public void SetText(string text)
    {
        // Passing null throws here; an empty string hides the text label until non-empty text is
        // set.
        if (text.Equals(string.Empty))
        {
            _text.gameObject.SetActive(false);
        }
        else
        {
            _text.gameObject.SetActive(true);
            _text.text = text;
        }
    }

    public void RemoveBackgroundFully()
    {
        _background.gameObject.SetActive(false);
        // Unlike RemoveBackground, this also clears the gray-background flag that Init sets for
        // modal boxes.
        _needGrayBackground = false;
    }

    public void RemoveBackground()
    {
        _background.gameObject.SetActive(false);
    }

    public void SetCaption(string caption)
    {
        // Same rules as SetText: an empty string hides the caption label, and null throws.
        if (caption.Equals(string.Empty))
        {
            _caption.gameObject.SetActive(false);
        }
        else
        {
            _caption.gameObject.SetActive(true);
            _caption.text = caption;
        }
    }

    public GameObject AddPrefabFromResources(string prefabPath)
    {
        // Content is parented under the centre point and moved 20 units lower in local z than its
        // prefab position; AddGameObject applies the same shift to existing objects.
        GameObject g = UIUtils.LoadPrefabFromResources(prefabPath, _centerPoint);
        g.transform.localPosition = new Vector3(g.transform.localPosition.x,
                                                g.transform.localPosition.y,
                                                g.transform.localPosition.z - 20.0f);

        return g;
    }

    public void AddGameObject(GameObject go)
    {
        UIUtils.AddChild(go.transform, _centerPoint);
        go.transform.localPosition = new Vector3(go.transform.localPosition.x,
                                               go.transform.localPosition.y,
                                               go.transform.localPosition.z - 20.0f);
    }

    public UILabel GetCaptionLabel()
    {
        return _caption;
    }

    public UILabel GetTextLabel()
    {
        return _text;
    }

    public MessageBoxBackground GetBackground()
    {
        return _background;
    }

    public ButtonHelper GetCloseButton()
    {
        return _closeButton;
    }

    public bool Modal
    {
        get
        {      
            // Modal reads and toggles the same collider that Init sized, so turning it off stops
            // the box catching input without changing its size.
            return gameObject.GetComponent<BoxCollider>().enabled;
        }

        set
        {
            gameObject.GetComponent<BoxCollider>().enabled = value;
        }
    }

    public bool Visible
    {
        get { return _visible; }

        set
        {
            // Equal values return early, so SetActive is called only when the value really
            // changes.
            if (_visible.Equals(value))
            {
                return;
            }
            _visible = value;

            gameObject.SetActive(_visible);
        }
    }

    public bool CloseButtonEnable
    {
        get
        {
            // activeSelf ignores the parents, so this reports the button's own flag even while the
            // box is hidden.
            return _closeButton.gameObject.activeSelf;
        }

        set
        {
            _closeButton.gameObject.SetActive(value);
        }
    }

    public void SetOnCloseDelegate(Action onCloseDelegate)
    {
        _onCloseDelegate = onCloseDelegate;
    }

    public void RemoveOnCloseDelegates()
    {
        _onCloseDelegate = delegate {};
    }

    public void AddOnCloseDelegate(Action onCloseDelegate)
    {
        // Removing first keeps a delegate from being registered twice: adding the same method
        // again still leaves only one copy.
        _onCloseDelegate -= onCloseDelegate;
        _onCloseDelegate += onCloseDelegate;
    }

    public void Close()
    {
        // SetOnCloseDelegate(null) replaces the empty default delegate, so null is skipped here.
        if (_onCloseDelegate != null)
        {
            _onCloseDelegate();
        }

        // The callback runs before destruction, so it can still read the box; Unity's Destroy
        // takes effect at the end of the frame.
        Destroy(gameObject);
    }

    #endregion
    #region Buttons

    public void SetButtons(string Button1Name, Action Button1Action)
    {
        // Unused slots pass empty names and null actions, which SetButtons drops.
        SetButtons(Button1Name, Button1Action, string.Empty, null, string.Empty, null, string.Empty, null);
    }

    public void SetButtons(string Button1Name, Action Button1Action,
                            string Button2Name, Action Button2Action)
    {
        SetButtons(Button1Name, Button1Action, Button2Name, Button2Action, string.Empty, null, string.Empty, null);
    }

    public void SetButtons(string Button1Name, Action Button1Action,
                            string Button2Name, Action Button2Action,
                            string Button3Name, Action Button3Action)
    {
        SetButtons(Button1Name, Button1Action,
                    Button2Name, Button2Action,
                    Button3Name, Button3Action,
                    string.Empty, null);
    }

    public void SetButtons(string Button1Name, Action Button1Action,
                            string Button2Name, Action Button2Action,
                            string Button3Name, Action Button3Action,
                            string Button4Name, Action Button4Action)
    {
        List<Action> actions = new List<Action>();
        List<string> names = new List<string>();

        // Slots with an empty name or a null action are skipped, and the rest are packed in order.
        // For example, names "A", "", "C" with actions fill Button1 with A and Button2 with C
        // under TwoButtons. A null name throws.
        if (!Button1Name.Equals(string.Empty) && Button1Action != null)
        {
            actions.Add(Button1Action);
            names.Add(Button1Name);
        }

        if (!Button2Name.Equals(string.Empty) && Button2Action != null)
        {
            actions.Add(Button2Action);
            names.Add(Button2Name);
        }

        if (!Button3Name.Equals(string.Empty) && Button3Action != null)
        {
            actions.Add(Button3Action);
            names.Add(Button3Name);
        }

        if (!Button4Name.Equals(string.Empty) && Button4Action != null)
        {
            actions.Add(Button4Action);
            names.Add(Button4Name);
        }

        int buttonsCount = actions.Count;
        Transform offset = null;
        switch (buttonsCount)
        {
            case 0:
                {
                    break;
                }
            case 1:
                {
                    offset = transform.FindChild("ButtonsOffset/OneButton");
                    break;
                }
            case 2:
                {
                    offset = transform.FindChild("ButtonsOffset/TwoButtons");
                    break;
                }
            case 3:
                {
                    offset = transform.FindChild("ButtonsOffset/ThreeButtons");
                    break;
                }
            case 4:
                {
                    offset = transform.FindChild("ButtonsOffset/FourButtons");
                    break;
                }
        }

        // With no valid buttons, nothing is activated or wired.
        if (null == offset)
        {
            return;
        }
        
        offset.gameObject.SetActive(true);
        for (int i = 0; i < buttonsCount; ++i)
        {
            // Children are looked up by name, so each layout needs children Button1 to ButtonN,
            // each with a Button component and a Label child.
            SetButton(offset, "Button" + (i + 1).ToString(), names[i], actions[i]);
        }
    }

    private void SetButton(Transform parent, string name, string caption, Action action)
    {
        Transform b1 = parent.FindChild(name);
        b1.gameObject.GetComponent<Button>().AddOnClickDelegate(action);
        b1.FindChild("Label").gameObject.GetComponent<UILabel>().text = caption;
    }
    #endregion
}

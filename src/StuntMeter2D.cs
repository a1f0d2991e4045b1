/*
 * Shows a score label next to the player bike's screen position. When hidden, the label blends its
 * position, scale and color over one second toward a HUD panel label. Start caches the cameras,
 * the label's default color and scale, and the local position that lines the label up with the HUD
 * panel. ShowScore and HideScore only set the state and label values. Update lazily finds the
 * player through RaceSupervisor and runs a Hide/Show/MoveToHide state machine that does all the
 * motion.
 */
using UnityEngine;
using Racing;

public class  StuntMeter2D :MonoBehaviour
{
    //============Members===========
    public UILabel OwnLabel;
    public UILabel HUDPanelLabel;

    /// <summary>
    /// Offset added to the bike's screen point, in 2D units.
    /// </summary>
    public Vector3 LabelOffset = new Vector3(-90, 150, 0);
    private Vector3 _defLabelPosition = Vector3.zero;
    private Color _defLabelColor;
    private Vector3 _defLabelScale;
    private Vector3 _boomLabelScale;

    private const float HIDEMOVEDURATION = (1.0f);
    private Transform _bikeTransform = null;

    private Camera _camera2D;
    private Camera _camera3D;
    private float _scr2dheight;
    private float _scr2dwidth;
    private float _gswu1;
    private float _gshu1;
    private float _currentHideTime;
    private Vector3 _ownLabelGlobalAddVector;
    private Vector3 _hudpanelLabelGlobalPosition;

    private ShowState _showState = ShowState.Hide;
    enum ShowState
    {
        Hide,
        Show,
        MoveToHide
    }

    //============Methods===========
    void Start()
    {
        _camera2D = UIManager.Camera;
        _camera3D =  Racing.RaceCameraController.raceCamera;
        _scr2dheight = 1280;
        _scr2dwidth = _camera2D.aspect * _scr2dheight;
        _gswu1 = 1.0f / _camera3D.GetScreenWidth();
        _gshu1 = 1.0f / _camera3D.GetScreenHeight();

        OwnLabel.gameObject.SetActive(false);

        _defLabelColor = OwnLabel.color;
        _defLabelScale = OwnLabel.transform.localScale;
        // The pulse target is 1.5 times the default scale; each ShowScore call pushes the scale
        // 10% toward it, and Update eases it back toward the default.
        _boomLabelScale = _defLabelScale*1.5f;

        Vector3 hudPanelGlobalPos = CalculatePosition(HUDPanelLabel.transform);
        // Subtracting the label's own localPosition leaves only the summed offsets of its parents.
        Vector3 ownLabelLocalPos = CalculatePosition(OwnLabel.transform) - OwnLabel.transform.localPosition;
        // This local position gives the label the same summed offset as the HUD panel label, which
        // is where MoveToHide ends.
        _ownLabelGlobalAddVector = hudPanelGlobalPos - ownLabelLocalPos;
    }

    Vector3 World2Screen(Vector3 worldPoint)
    {
        var point = _camera3D.WorldToScreenPoint(worldPoint);

        return new Vector3((point.x*_gswu1 - 0.5f)*_scr2dwidth, (point.y*_gshu1 - 0.5f)*_scr2dheight, 0);
    }
    
    //-----------Public--------------
    public void ShowScore(float score)
    {
        _showState = ShowState.Show;
        OwnLabel.text = score.ToString();
        OwnLabel.gameObject.SetActive(true);
        // For example, with a default scale of 1 (so the pulse target is 1.5), one call raises the
        // scale to 1.05.
        OwnLabel.transform.localScale = (OwnLabel.transform.localScale*9 + _boomLabelScale)*0.1f;
    }

    public void HideScore()
    {
        _showState = ShowState.MoveToHide;
        _currentHideTime = 0;
    }

    /// <summary>
    /// Sums localPosition values up the parent chain. It stops at the root, or at the first
    /// transform with a UIAnchor after adding that transform's own position. Parent scale and
    /// rotation are ignored.
    /// </summary>
    private Vector3 CalculatePosition(Transform tr)
    {
        Vector3 result = Vector3.zero;

        do 
        {
            result += tr.localPosition;

            if (tr.parent == null)
            {
                break;
            }

            UIAnchor anchor = tr.gameObject.GetComponent<UIAnchor>();
            if (anchor != null)
            {
                break;
            }

            tr = tr.parent;
        } while (true);
        return result;
    }

    void Update()
    {
        if (Time.timeScale < 0.01f)
            return;
        if (null == _bikeTransform)
        {
            // Needs a RaceSupervisor in the scene with its player set; otherwise this line throws.
            _bikeTransform = UnityUtils.GetComponentInscene<RaceSupervisor>().player.transform;
        }

        switch (_showState)
        {
            case ShowState.Hide:
                if (OwnLabel.gameObject.activeSelf)
                {
                    OwnLabel.gameObject.SetActive(false);
                }
                break;
            case ShowState.Show:
                _defLabelPosition = World2Screen(_bikeTransform.position) + LabelOffset;
                OwnLabel.transform.localPosition = _defLabelPosition;
                // Eases 5% per frame toward the default scale; for example, 1.5 becomes 1.475 when
                // the default is 1.
                OwnLabel.transform.localScale = (OwnLabel.transform.localScale*19 + _defLabelScale)*0.05f;
                OwnLabel.color = _defLabelColor;
                break;
            case ShowState.MoveToHide:
                _currentHideTime += Time.deltaTime;
                // k is the fraction of the one-second move; for example, at 0.25 s the label is
                // 75% default and 25% HUD panel in color, scale and position.
                float k = _currentHideTime/HIDEMOVEDURATION;
                if (k > 1)
                {
                    // The next frame in Hide deactivates the label.
                    _showState = ShowState.Hide;
                }
                OwnLabel.color = _defLabelColor*(1-k) + HUDPanelLabel.color*k;
                OwnLabel.transform.localScale = _defLabelScale*(1-k) + HUDPanelLabel.transform.localScale*k;
                OwnLabel.transform.localPosition = _defLabelPosition*(1-k) + _ownLabelGlobalAddVector*k;
                break;
        }
     
    }
}

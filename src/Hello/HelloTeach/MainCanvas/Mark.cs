/*
 * Places a numbered marker UI element over a tracked 3D object every frame and fades it by whether
 * that object can be seen. Each frame the object's position is projected to the screen, and a
 * physics ray is cast back from that point; if the first hit has the object's name, the marker
 * fades to full alpha and its button is enabled, otherwise it fades to 0.1 and the button is
 * disabled. Selection is shared through events: clicking broadcasts EventDZAndMark with this
 * marker's index, every marker (this one included) then highlights only the matching index, and
 * the object's MarkObj info is sent so the mark bar can show it.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

namespace Hello
{
    public class Mark : HelloComponentBase
    {
        /// <summary>
        /// An index of -1 means no object is assigned; the event handlers ignore selection events
        /// while it is -1.
        /// </summary>
        public int _Index = -1;
        public GameObject _GO;
        private Button _Btn;
        private ProceduralImage _BG;
        private ProceduralImage _Ring;
        private TextMeshProUGUI _NO;
        private bool _IsClicked = false;
        /// <summary>
        /// Whether the tracked object was last seen unblocked, so Update only starts a new fade
        /// when this changes.
        /// </summary>
        private bool _DZState = false;

        private Color _NormalColor = new Color(0.33f, 0.33f, 0.33f, 1f);
        private Color _HighColor = new Color(1f, 0.77f, 0.33f, 1f);
        
        // Awake.
        void Awake()
        {
            Init();

            // The lookups use paths built from this GameObject's name, and they run after Init.
            _Btn = _View["/" + name].GetComponent<Button>(); // MARK_X, or DZ_X for a DZ
            _BG = _View["/" + name].GetComponent<ProceduralImage>();
            _Ring = _View["/" + name + "/Ring"].GetComponent<ProceduralImage>();
            _NO = _View["/" + name + "/No"].GetComponent<TextMeshProUGUI>();
            
            _Btn.onClick.AddListener(OnClick);
            
            HelloEventSystem.Register<EventDZAndMark>(OnEventMark);
            HelloEventSystem.Register<EventUnSelectDZAndMark>(OnEventUnSelectMark);
        }

        // OnDestroy.
        void OnDestroy()
        {
            _Btn.onClick.RemoveListener(OnClick);
            
            HelloEventSystem.UnRegister<EventDZAndMark>(OnEventMark);
            HelloEventSystem.UnRegister<EventUnSelectDZAndMark>(OnEventUnSelectMark);
        }

        void OnEventMark(EventDZAndMark e)
        {
            if (_Index == -1) return;

            // A selection event highlights the ring and number of the marker with the matching
            // index and returns every other marker to normal, so at most one marker shows as
            // selected.
            if (_Index == e.no)
            {
                _IsClicked = true;
                _Ring.color = _HighColor;
                _NO.color = _HighColor;
            }
            else
            {
                _IsClicked = false;
                _Ring.color = _NormalColor;
                _NO.color = _NormalColor;
            }
        }

        void OnEventUnSelectMark(EventUnSelectDZAndMark e)
        {
            if (_Index == -1) return;
            
            _IsClicked = false;
            _Ring.color = _NormalColor;
            _NO.color = _NormalColor;
        }

        public void SetNo(GameObject go, int no)
        {
            _GO = go;
            _Index = no;
            // The label text is set before the null check, so a marker given a null object still
            // shows its number but is not placed or faded.
            _NO.text = no.ToString();
            
            if (_GO == null) return;
            
            RectTransform rt = this.transform as RectTransform;

            // The marker is placed at the object's screen point, and the ray is cast from that
            // same point, so the hit test checks what lies in front of the object on screen.
            Vector3 sp = HelloCameraMgr.Ins.WorldToScreenPoint(_GO.transform.position);
            rt.position = sp;

            Ray ray = HelloCameraMgr.Ins.ScreenPointToRay(sp);
            RaycastHit rayHit;
            if (Physics.Raycast(ray, out rayHit))
            {
                // Hits are matched by name, not by instance, so any collider whose transform has
                // the same name counts as the object.
                if (rayHit.transform.name.Equals(_GO.name))
                {
                    _DZState = true;
                    
                    _Btn.enabled = true;
                    
                    // DOKill(false) stops running fades without jumping them to their end, so the
                    // new 0.3 s fade starts from the current alpha. Unlike Update, SetNo applies
                    // the fade whatever _DZState was before.
                    _BG.DOKill(false);
                    _BG.DOFade(1f, .3f);
                    _Ring.DOKill(false);
                    _Ring.DOFade(1f, .3f);
                    _NO.DOKill(false);
                    _NO.DOFade(1f, .3f);
                }
                else
                {
                    _DZState = false;
                    
                    _Btn.enabled = false;
                    
                    _BG.DOKill(false);
                    _BG.DOFade(.1f, .3f);
                    _Ring.DOKill(false);
                    _Ring.DOFade(.1f, .3f);
                    _NO.DOKill(false);
                    _NO.DOFade(.1f, .3f);
                }
            }
        }

        public void Clear()
        {
            // Only the target and index are reset; the alpha, colors and button state stay as they
            // were until the next SetNo.
            _GO = null;
            _Index = -1;
        }

        // Update.
        void Update()
        {
            if (_GO == null) return;

            RectTransform rt = this.transform as RectTransform;

            Vector3 sp = HelloCameraMgr.Ins.WorldToScreenPoint(_GO.transform.position);
            rt.position = sp;

            Ray ray = HelloCameraMgr.Ins.ScreenPointToRay(sp);
            RaycastHit rayHit;
            // When the ray hits nothing, _DZState and the fade are left unchanged.
            if (Physics.Raycast(ray, out rayHit))
            {
                if (rayHit.transform.name.Equals(_GO.name))
                {
                    // Returning when the state has not changed stops the same fade from restarting
                    // every frame.
                    if (_DZState == true) return;
                    
                    _DZState = true;
                    
                    _Btn.enabled = true;
                    
                    _BG.DOKill(false);
                    _BG.DOFade(1f, .3f);
                    _Ring.DOKill(false);
                    _Ring.DOFade(1f, .3f);
                    _NO.DOKill(false);
                    _NO.DOFade(1f, .3f);
                }
                else
                {
                    if (_DZState == false) return;
                    
                    _DZState = false;
                    
                    _Btn.enabled = false;
                    
                    _BG.DOKill(false);
                    _BG.DOFade(.1f, .3f);
                    _Ring.DOKill(false);
                    _Ring.DOFade(.1f, .3f);
                    _NO.DOKill(false);
                    _NO.DOFade(.1f, .3f);
                }
            }
        }

        public virtual void OnClick()
        {
            if (_GO == null) return;

            // Clicks toggle selection. For example, a first click selects, and a second click on
            // the same marker deselects it.
            _IsClicked = !_IsClicked;

            if (_IsClicked)
            {
                // This broadcast also reaches this marker's own OnEventMark, which sets the
                // highlight colors and keeps _IsClicked true.
                HelloEventSystem.Broadcast(new EventDZAndMark(){no = _Index});
                
                // The tracked object is expected to carry a MarkObj whose _MarkInfo is sent to the
                // mark bar.
                MarkObj mark_obj = _GO.GetComponent<MarkObj>();
                HelloEventSystem.Broadcast(new EventOnShowMarkBar()
                {
                    mark_info = mark_obj._MarkInfo
                });
            }
            else
            {
                // Deselecting only recolors this marker locally; no event is broadcast, so other
                // listeners are not told.
                _Ring.color = _NormalColor;
                _NO.color = _NormalColor;
            }
        }
    }
}

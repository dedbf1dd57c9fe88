/*
 * Drives one level's screen UI. Start finds the level, the enemy container and the screen canvas
 * by tag, gives each enemy a hidden timer icon, and builds one counter pane per enemy type
 * present. It also wires each pane's press and release so a held pane is shown enlarged. Update
 * then keeps each timer on its enemy and shows the turns left. Public handlers, called from
 * elsewhere, update the counters when enemies die, lock and unlock the buttons, and open or close
 * the options, home, shop, win and lose panels. The enemy panel's open state, the volumes, the
 * blood setting and ads ownership are shared through GodManager._managerInstance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Rollshot
{
    /// <summary>
    /// Timer icons and ground targets are parented under this object's transform, so their position
    /// and draw order follow its hierarchy.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        [Header("Level's UI objects")]
        [Space(10)]
        public GameObject _enemyIconsPanel;
        public GameObject _dropDownBtn;
        public GameObject _winPanel;
        public GameObject _loosePanel;
        public GameObject _optionsPanel;
        public GameObject _homePanel;
        public Button _reloadBtn;
        public Button _homeBtn;
        public Button _optionsBtn;
        public Text _levelTextNb;

        [Header("UI Prefabs")]
        [Space(10)]
        public Sprite _dropUpSprite;
        public GameObject _timerIconPrefab;
        public GameObject _groundTargetPrefab;
        public GameObject _peonPanePrefab;
        public GameObject _gasmanPanePrefab;
        public GameObject _infantryPanePrefab;
        public GameObject _sniperPanePrefab;
        public GameObject _colonelPanePrefab;

        /// <summary>
        /// Pane positions, filled in the fixed order Peon, Gasman, Infantry, Sniper, Colonel. The
        /// list needs at least one entry per enemy type present in the level (up to five), or
        /// indexing it in Start goes out of range.
        /// </summary>
        public List<RectTransform> _enemyPaneSlots;        
        /// <summary>
        /// Set to the full star texture by HandleWinUI, depending on levelsStarsWin.
        /// </summary>
        public GameObject _WinMiddleStar;
        public GameObject _WinRightStar;
        public Sprite _fullStarSprite;
        public Sprite _emptyStarSprite;
        /// <summary>
        /// Check-box sprites for the blood button, chosen in ShowOptionsPanel and HandleBloodBtn
        /// from isBloodActivated.
        /// </summary>
        public Sprite _emptyChekBtnSprite;
        public Sprite _fullChekBtnSprite;

        private LevelManager _levelManager;
        private GameObject _screenCanvas;
        /// <summary>
        /// Maps each enemy to its timer icon. An entry whose enemy has been destroyed is removed in
        /// Update, one per frame.
        /// </summary>
        private Dictionary<EnemyBehavior, GameObject> _enemyDictio;
        /// <summary>
        /// Remaining count per enemy type. Start fills it and HandleEnemyDeath lowers it.
        /// </summary>
        private Dictionary<EnemyType, int> _enemyTypeDictio;
        private GameObject _enemyContainer;
        /// <summary>
        /// Holds only the latest ground target. ShowGroundTarget overwrites it and
        /// DestroyGroundTarget destroys what it holds.
        /// </summary>
        private GameObject _tmpGroundTarget;
        /// <summary>
        /// The drop-down button's original sprite, captured in Start before it may be swapped, and
        /// put back when the panel reopens.
        /// </summary>
        private Sprite _dropDownSprite;
        /// <summary>
        /// Next free index into _enemyPaneSlots. It is advanced once per pane created, so pane
        /// order follows the type order of the checks in Start.
        /// </summary>
        private int _enemySlotCounter;

        /// <summary>
        /// Each flag is set in Start when at least one enemy of that type is found, and decides
        /// whether that type's pane is built.
        /// </summary>
        private bool _isPeonInLevel;
        private bool _isGasmanInLevel;
        private bool _isInfantryInLevel;
        private bool _isSniperInInLevel;
        private bool _isColonelInLevel;

        private GameObject _peonPane;
        private GameObject _gasmanPane;
        private GameObject _infantryPane;
        private GameObject _sniperPane;
        private GameObject _colonelPane;
        /// <summary>
        /// The enlarged copy of the pressed pane on the screen canvas. Every path destroys the old
        /// copy before making a new one, so at most one exists.
        /// </summary>
        private GameObject _zoomedPaneClone;
        /// <summary>
        /// The pane hit by the last press. Its outline is put back to the resting color on release,
        /// win or loss.
        /// </summary>
        private GameObject _lastTouchedPane;

        /// <summary>
        /// Found by child name in Start. ShowOptionsPanel and HideOptionsPanel read and write them,
        /// so both named children must exist in the options panel.
        /// </summary>
        private Slider musicSlider;
        private Slider SFXSlider;


        // Start is called before the first frame update
        void Start()
        {
            // The scene must hold objects tagged LevelContainer (carrying LevelManager),
            // EnemyContainer and ScreenCanvas. If one is missing, a null is dereferenced here or
            // later.
            _levelManager = GameObject.FindGameObjectWithTag("LevelContainer").GetComponent<LevelManager>();
            _enemyContainer = GameObject.FindGameObjectWithTag("EnemyContainer");
            _screenCanvas = GameObject.FindGameObjectWithTag("ScreenCanvas");
            _enemyDictio = new Dictionary<EnemyBehavior, GameObject>();
            _enemyTypeDictio = new Dictionary<EnemyType, int>();

            // Only direct children of the container are walked. Each must carry EnemyBehavior with
            // a UiInfoTarget, or the next lines fail.
            foreach (Transform enemyGo in _enemyContainer.transform)
            {
                EnemyBehavior enemyBehav = enemyGo.gameObject.GetComponent<EnemyBehavior>();

                // The timer starts at the enemy's info target and stays hidden until Update finds
                // that target active.
                GameObject timer = Instantiate(_timerIconPrefab, enemyBehav.UiInfoTarget.transform.position, _timerIconPrefab.transform.rotation, this.transform);
                timer.SetActive(false);
                _enemyDictio.Add(enemyBehav, timer);

                // Counts per type. For example, three Peon children give Add 1, then 2, then 3.
                int nb = 0;
                if(_enemyTypeDictio.TryGetValue(enemyBehav.enemyType, out nb))
                {
                    _enemyTypeDictio[enemyBehav.enemyType] = ++nb;
                }
                else
                {
                    _enemyTypeDictio.Add(enemyBehav.enemyType, 1);
                }

                // Types outside the five listed are counted but get no pane.
                switch (enemyBehav.enemyType)
                {
                    case EnemyType.Peon:
                        _isPeonInLevel = true;
                        break;
                    case EnemyType.Gasman:                        
                        _isGasmanInLevel = true;
                        break;
                    case EnemyType.Infantry:
                        _isInfantryInLevel = true;
                        break;
                    case EnemyType.Sniper:
                        _isSniperInInLevel = true;
                        break;
                    case EnemyType.Colonel:
                        _isColonelInLevel = true;
                        break;
                    default:
                        break;
                }
            }

            // Panes are built in a fixed order, each taking the next slot. For example, 3 Peons
            // and 1 Sniper give the Peon pane in slot 0 reading "X 3" and the Sniper pane in slot
            // 1 reading "X 1", and the counter ends at 2.
            if (_isPeonInLevel)
            {
                _peonPane = Instantiate(_peonPanePrefab, _enemyPaneSlots[_enemySlotCounter].position, Quaternion.identity, _enemyIconsPanel.transform);
                // Replaces the world position given to Instantiate with the slot's local position,
                // measured inside _enemyIconsPanel.
                _peonPane.transform.localPosition = _enemyPaneSlots[_enemySlotCounter].localPosition;
                _peonPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Peon];
                _enemySlotCounter++;

                // The pane prefab must already carry an EventTrigger. Two entries are added to it
                // so a press calls OnPointerDown and a release calls OnPointerUp, each passing the
                // raw event data.
                EventTrigger.Entry peonEntryDown = new EventTrigger.Entry();
                peonEntryDown.eventID = EventTriggerType.PointerDown;
                peonEntryDown.callback.AddListener((eventData) => { OnPointerDown(eventData); });
                _peonPane.GetComponent<EventTrigger>().triggers.Add(peonEntryDown);

                EventTrigger.Entry peonEntryUp = new EventTrigger.Entry();
                peonEntryUp.eventID = EventTriggerType.PointerUp;
                peonEntryUp.callback.AddListener((eventData) => { OnPointerUp(eventData); });
                _peonPane.GetComponent<EventTrigger>().triggers.Add(peonEntryUp);
            }

            // Same steps as the Peon pane, in the next free slot.
            if (_isGasmanInLevel)
            {
                _gasmanPane = Instantiate(_gasmanPanePrefab, _enemyPaneSlots[_enemySlotCounter].position, Quaternion.identity, _enemyIconsPanel.transform);
                _gasmanPane.transform.localPosition = _enemyPaneSlots[_enemySlotCounter].localPosition;
                _gasmanPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Gasman];
                _enemySlotCounter++;

                EventTrigger.Entry gasmanEntryDown = new EventTrigger.Entry();
                gasmanEntryDown.eventID = EventTriggerType.PointerDown;
                gasmanEntryDown.callback.AddListener((eventData) => { OnPointerDown(eventData); });
                _gasmanPane.GetComponent<EventTrigger>().triggers.Add(gasmanEntryDown);

                EventTrigger.Entry gasmanEntryUp = new EventTrigger.Entry();
                gasmanEntryUp.eventID = EventTriggerType.PointerUp;
                gasmanEntryUp.callback.AddListener((eventData) => { OnPointerUp(eventData); });
                _gasmanPane.GetComponent<EventTrigger>().triggers.Add(gasmanEntryUp);
            }

            // Same steps as the Peon pane, in the next free slot.
            if (_isInfantryInLevel)
            {
                _infantryPane = Instantiate(_infantryPanePrefab, _enemyPaneSlots[_enemySlotCounter].position, Quaternion.identity, _enemyIconsPanel.transform);
                _infantryPane.transform.localPosition = _enemyPaneSlots[_enemySlotCounter].localPosition;
                _infantryPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Infantry];
                _enemySlotCounter++;

                EventTrigger.Entry infantryEntryDown = new EventTrigger.Entry();
                infantryEntryDown.eventID = EventTriggerType.PointerDown;
                infantryEntryDown.callback.AddListener((eventData) => { OnPointerDown(eventData); });
                _infantryPane.GetComponent<EventTrigger>().triggers.Add(infantryEntryDown);

                EventTrigger.Entry infantryEntryUp = new EventTrigger.Entry();
                infantryEntryUp.eventID = EventTriggerType.PointerUp;
                infantryEntryUp.callback.AddListener((eventData) => { OnPointerUp(eventData); });
                _infantryPane.GetComponent<EventTrigger>().triggers.Add(infantryEntryUp);
            }

            // Same steps as the Peon pane, in the next free slot.
            if (_isSniperInInLevel)
            {
                _sniperPane = Instantiate(_sniperPanePrefab, _enemyPaneSlots[_enemySlotCounter].position, Quaternion.identity, _enemyIconsPanel.transform);
                _sniperPane.transform.localPosition = _enemyPaneSlots[_enemySlotCounter].localPosition;
                _sniperPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Sniper];
                _enemySlotCounter++;

                EventTrigger.Entry sniperEntryDown = new EventTrigger.Entry();
                sniperEntryDown.eventID = EventTriggerType.PointerDown;
                sniperEntryDown.callback.AddListener((eventData) => { OnPointerDown(eventData); });
                _sniperPane.GetComponent<EventTrigger>().triggers.Add(sniperEntryDown);

                EventTrigger.Entry sniperEntryUp = new EventTrigger.Entry();
                sniperEntryUp.eventID = EventTriggerType.PointerUp;
                sniperEntryUp.callback.AddListener((eventData) => { OnPointerUp(eventData); });
                _sniperPane.GetComponent<EventTrigger>().triggers.Add(sniperEntryUp);
            }

            // Same steps as the Peon pane, in the next free slot.
            if (_isColonelInLevel)
            {
                _colonelPane = Instantiate(_colonelPanePrefab, _enemyPaneSlots[_enemySlotCounter].position, Quaternion.identity, _enemyIconsPanel.transform);
                _colonelPane.transform.localPosition = _enemyPaneSlots[_enemySlotCounter].localPosition;
                _colonelPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Colonel];
                _enemySlotCounter++;

                EventTrigger.Entry colonelEntryDown = new EventTrigger.Entry();
                colonelEntryDown.eventID = EventTriggerType.PointerDown;
                colonelEntryDown.callback.AddListener((eventData) => { OnPointerDown(eventData); });
                _colonelPane.GetComponent<EventTrigger>().triggers.Add(colonelEntryDown);

                EventTrigger.Entry colonelEntryUp = new EventTrigger.Entry();
                colonelEntryUp.eventID = EventTriggerType.PointerUp;
                colonelEntryUp.callback.AddListener((eventData) => { OnPointerUp(eventData); });
                _colonelPane.GetComponent<EventTrigger>().triggers.Add(colonelEntryUp);
            }

            // Must run before the swap below. Otherwise the original sprite would be lost and
            // HandleEnemyIconPanel could not restore it when reopening.
            _dropDownSprite = _dropDownBtn.GetComponent<Image>().sprite;
            _levelTextNb.text = _levelManager.levelNb.ToString();

            // Restores the closed state kept on GodManager, so the panel starts closed when it was
            // last left closed.
            if (!GodManager._managerInstance.isEnemyPanelOpen)
            {
                _dropDownBtn.GetComponent<Image>().sprite = _dropUpSprite;
                _enemyIconsPanel.GetComponent<Animator>().SetTrigger("Close"); //triggers closing animation
            }

            // Runs after the enemy panes are built, and only touches the home panel.
            SetupShopPanel();

            // GetComponentInChildren also checks the named child itself, so the Slider may sit on
            // that child or below it.
            foreach (Transform child in _optionsPanel.transform)
            {
                if (child.name == "MusicSlider")
                {
                    musicSlider = child.gameObject.GetComponentInChildren<Slider>();
                }
                if (child.name == "SFXSlider")
                {
                    SFXSlider = child.gameObject.GetComponentInChildren<Slider>();
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // For each enemy, updates its timer from waitTurnsRemaining and keeps the icon on the
            // enemy's info target.
            foreach (KeyValuePair<EnemyBehavior, GameObject> keyValue in _enemyDictio)
            {
                // A destroyed enemy compares equal to null under Unity's overloaded ==, so its
                // timer is destroyed and the entry removed. The break is needed because changing a
                // Dictionary while enumerating it makes the enumerator throw on the next step.
                // This means only one dead enemy is cleared per frame, and the remaining timers
                // skip that frame.
                if (keyValue.Key == null)
                {
                    Destroy(keyValue.Value);
                    _enemyDictio.Remove(keyValue.Key);
                    break;
                }

                // The timer is shown only while the info target is active in the hierarchy, and is
                // moved onto it every frame.
                if (keyValue.Key.UiInfoTarget.activeInHierarchy)
                {
                    keyValue.Value.transform.GetComponentInChildren<Text>().text = keyValue.Key.waitTurnsRemaining.ToString();

                    // With waitTurnsRemaining at 1, the icon and text are tinted RGB (1, 0.4, 0).
                    // Any other value sets them back to white, so the tint shows only on that last
                    // turn value.
                    if (keyValue.Key.waitTurnsRemaining == 1)
                    {
                        keyValue.Value.transform.GetComponent<RawImage>().color = new Color(1, 0.4f, 0, 1);
                        keyValue.Value.transform.GetComponentInChildren<Text>().color = new Color(1, 0.4f, 0, 1);
                    }
                    else
                    {
                        keyValue.Value.transform.GetComponent<RawImage>().color = Color.white;
                        keyValue.Value.transform.GetComponentInChildren<Text>().color = Color.white;
                    }

                    keyValue.Value.SetActive(true);
                    keyValue.Value.transform.position = keyValue.Key.UiInfoTarget.transform.position;
                }
                else
                {
                    keyValue.Value.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Instantiate a ground target gozeg to inform the player of his spawn point
        /// </summary>
        /// <param name="p_PosToInit">Position to place the ground target gobj</param>
        public void ShowGroundTarget(Vector3 p_PosToInit)
        {
            // Moving it to the first sibling makes it draw beneath the other children of this
            // object, because UI draws later siblings on top.
            _tmpGroundTarget = Instantiate(_groundTargetPrefab, p_PosToInit, _groundTargetPrefab.transform.rotation, this.transform);
            _tmpGroundTarget.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Destroys the _tmpGroundTarget gobj
        /// </summary>
        public void DestroyGroundTarget()
        {
            // Destruction is delayed by 0.5 seconds. If ShowGroundTarget ran twice, only the newer
            // target is referenced here.
            Destroy(_tmpGroundTarget, 0.5f);
        }

        /// <summary>
        /// Updates UI state when player lose the level
        /// </summary>
        public void HandleLooseUI()
        {
            // Clearing the zoom and the outline highlight first means a loss during a press does
            // not leave an enlarged pane or a lit outline behind.
            if (_zoomedPaneClone != null)
            {
                Destroy(_zoomedPaneClone);
            }

            if (_lastTouchedPane != null)
            {
                _lastTouchedPane.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 0.5f);
            }

            _reloadBtn.interactable = false;
            _homeBtn.interactable = false;
            _optionsBtn.interactable = false;
            _enemyIconsPanel.SetActive(false);
            _optionsPanel.SetActive(false);
            _homePanel.SetActive(false);

            // FindObjectOfType runs on every call, so an AudioManager must be in the scene.
            FindObjectOfType<AudioManager>().Play("defeatSound");
            _loosePanel.SetActive(true);
        }

        /// <summary>
        /// Updates UI state when player won the level
        /// </summary>
        public void HandleWinUI()
        {
            if (_zoomedPaneClone != null)
            {
                Destroy(_zoomedPaneClone);
            }

            if (_lastTouchedPane != null)
            {
                _lastTouchedPane.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 0.5f);
            }

            _reloadBtn.interactable = false;
            _homeBtn.interactable = false;
            _optionsBtn.interactable = false;
            _optionsPanel.SetActive(false);
            _homePanel.SetActive(false);
            _enemyIconsPanel.SetActive(false);

            // For example, 2 fills the middle star, and 3 fills the middle and right stars. Any
            // other value leaves both as they are. The RawImage is given the sprite's texture.
            switch (_levelManager.levelsStarsWin)
            {
                case 2:
                    _WinMiddleStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;                    
                    break;
                case 3:
                    _WinMiddleStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                    _WinRightStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                    break;
                default:
                    break;
            }

            FindObjectOfType<AudioManager>().Play("victorySound");
            _winPanel.SetActive(true);
        }

        /// <summary>
        /// Update the enemy cache UI on mouse click
        /// </summary>
        public void HandleEnemyIconPanel()
        {
            // Toggles the panel, playing the matching sound and animation. The new state is stored
            // on GodManager so Start and SetupEnemyBarBeforeShowing can reapply it.
            if (GodManager._managerInstance.isEnemyPanelOpen)
            {
                FindObjectOfType<AudioManager>().Play("enemyPaneClose");
                _enemyIconsPanel.GetComponent<Animator>().SetTrigger("Close"); //triggers closing animation
                GodManager._managerInstance.isEnemyPanelOpen = false;
                _dropDownBtn.GetComponent<Image>().sprite = _dropUpSprite;
            }
            else
            {
                FindObjectOfType<AudioManager>().Play("enemyPaneOpen");
                _enemyIconsPanel.GetComponent<Animator>().SetTrigger("Open");  //triggers opening animation
                GodManager._managerInstance.isEnemyPanelOpen = true;
                _dropDownBtn.GetComponent<Image>().sprite = _dropDownSprite;
            }
        }

        //UPDATES ENEMY CACHE STATE BEFORE LEVEL'S END
        public void SetupEnemyBarBeforeShowing()
        {
            // Reapplies the closed state, with the same steps as in Start. It does nothing when
            // the panel is marked open.
            if (!GodManager._managerInstance.isEnemyPanelOpen)
            {
                _dropDownBtn.GetComponent<Image>().sprite = _dropUpSprite;
                _enemyIconsPanel.GetComponent<Animator>().SetTrigger("Close"); //triggers closing animation
            }
        }

        /// <summary>
        /// Updates UI enemy pane informations 
        /// </summary>
        public void HandleEnemyDeath(EnemyType p_enemyType)
        {            
            // The type must have been counted in Start. Otherwise its pane field is null and the
            // dictionary lookups below fail.
            int nb = 0;
            bool isOut = false;

            if (_enemyTypeDictio.TryGetValue(p_enemyType, out nb))
            {
                // For example, a stored 2 gives nb 1, so the stored count becomes 1 and the text
                // reads "X 1". A stored 1 gives nb 0, so isOut is set and the stored count stays
                // at 1 while the pane switches to its eliminated look.
                if (--nb <= 0)
                {
                    isOut = true;
                }
                else
                {
                    _enemyTypeDictio[p_enemyType]--;
                }
            }

            switch (p_enemyType)
            {
                // Eliminated look: the text is cleared, the child at index 2 is shown, and the
                // pane and its first child are faded to alpha 0.4. The outline's useGraphicAlpha
                // is turned off, which OnPointerDown reads to pick the highlight color. Each pane
                // needs at least three children.
                case EnemyType.Peon:
                    if (!isOut)
                    {
                        _peonPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Peon];
                    }
                    else
                    {
                        _peonPane.GetComponentInChildren<Text>().text = string.Empty;
                        _peonPane.transform.GetChild(2).gameObject.SetActive(true);
                        _peonPane.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _peonPane.transform.GetChild(0).GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _peonPane.GetComponent<Outline>().useGraphicAlpha = false;
                    }
                    break;
                // Same handling as the Peon pane.
                case EnemyType.Gasman:
                    if (!isOut)
                    {
                        _gasmanPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Gasman];
                    }
                    else
                    {
                        _gasmanPane.GetComponentInChildren<Text>().text = string.Empty;
                        _gasmanPane.transform.GetChild(2).gameObject.SetActive(true);
                        _gasmanPane.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _gasmanPane.transform.GetChild(0).GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _gasmanPane.GetComponent<Outline>().useGraphicAlpha = false;
                    }
                    break;
                // Same handling as the Peon pane.
                case EnemyType.Infantry:
                    if (!isOut)
                    {
                        _infantryPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Infantry];
                    }
                    else
                    {
                        _infantryPane.GetComponentInChildren<Text>().text = string.Empty;
                        _infantryPane.transform.GetChild(2).gameObject.SetActive(true);
                        _infantryPane.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _infantryPane.transform.GetChild(0).GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _infantryPane.GetComponent<Outline>().useGraphicAlpha = false;
                    }
                    break;
                // Same handling as the Peon pane.
                case EnemyType.Sniper:
                    if (!isOut)
                    {
                        _sniperPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Sniper];
                    }
                    else
                    {
                        _sniperPane.GetComponentInChildren<Text>().text = string.Empty;
                        _sniperPane.transform.GetChild(2).gameObject.SetActive(true);
                        _sniperPane.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _sniperPane.transform.GetChild(0).GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _sniperPane.GetComponent<Outline>().useGraphicAlpha = false;
                    }
                    break;
                // Same handling as the Peon pane.
                case EnemyType.Colonel:
                    if (!isOut)
                    {
                        _colonelPane.GetComponentInChildren<Text>().text = "X " + _enemyTypeDictio[EnemyType.Colonel];
                    }
                    else
                    {
                        _colonelPane.GetComponentInChildren<Text>().text = "X 0";
                        _colonelPane.GetComponentInChildren<Text>().text = string.Empty;
                        _colonelPane.transform.GetChild(2).gameObject.SetActive(true);
                        _colonelPane.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _colonelPane.transform.GetChild(0).GetComponent<RawImage>().color = new Color(1, 1, 1, 0.4f);
                        _colonelPane.GetComponent<Outline>().useGraphicAlpha = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Prevent the PLayer from updating game options
        /// </summary>
        public void LockUI()
        {
            // Disables reload, home and options, and hides the enemy panel. UnlockUI reverses
            // exactly these four steps.
            _reloadBtn.interactable = false;
            _homeBtn.interactable = false;
            _optionsBtn.interactable = false;
            _enemyIconsPanel.SetActive(false);
        }

        /// <summary>
        /// Unlock PLayer from updating game options
        /// </summary>
        public void UnlockUI()
        {
            _reloadBtn.interactable = true;
            _homeBtn.interactable = true;
            _optionsBtn.interactable = true;
            _enemyIconsPanel.SetActive(true);
        }

        /// <summary>
        /// Zoom an enemy pane above the _enemyIconPanel on PointerDown
        /// </summary>
        public void OnPointerDown(BaseEventData data)
        {
            // Only one enlarged pane exists, so any earlier clone is destroyed before a new one is
            // made.
            FindObjectOfType<AudioManager>().Play("enemyPaneZoomOpen");
            PointerEventData pointerData = data as PointerEventData;

            if (_zoomedPaneClone != null)
            {
                Destroy(_zoomedPaneClone);
            }

            // The object the raycast hit. It must carry an Outline for the lines below.
            _lastTouchedPane = pointerData.pointerCurrentRaycast.gameObject;

            // useGraphicAlpha stays true for panes still in play and is false once
            // HandleEnemyDeath marked the type as out. Live panes therefore get a light outline
            // (1, 1, 1, 0.5), and eliminated ones a dark grey (0.1, 0.1, 0.1, 0.5).
            if (_lastTouchedPane.GetComponent<Outline>().useGraphicAlpha)
            {
                _lastTouchedPane.GetComponent<Outline>().effectColor = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                _lastTouchedPane.GetComponent<Outline>().effectColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);
            }

            // The clone is made after the outline change, so the enlarged copy carries the
            // highlighted outline. It is centred on the screen canvas at 2.5 times scale.
            _zoomedPaneClone = Instantiate(pointerData.pointerCurrentRaycast.gameObject, Vector3.zero, Quaternion.identity, _screenCanvas.transform);
            _zoomedPaneClone.transform.localPosition = Vector3.zero;
            _zoomedPaneClone.GetComponent<RectTransform>().localScale = new Vector3(2.5f, 2.5f, 1);
            // Raycasts are turned off on the clone so it does not catch pointer raycasts over the
            // panes beneath it.
            _zoomedPaneClone.GetComponent<RawImage>().raycastTarget = false;
        }

        /// <summary>
        /// Unzoom the enemy pane on PointerUp 
        /// </summary>
        public void OnPointerUp(BaseEventData data)
        {
            // Relies on OnPointerDown having set _lastTouchedPane. It puts back the resting
            // outline (0, 0, 0, 0.5), the same one used on win and loss, and clears the reference.
            FindObjectOfType<AudioManager>().Play("enemyPaneZoomClose");

            if (_zoomedPaneClone != null)
            {
                Destroy(_zoomedPaneClone);
            }

            _lastTouchedPane.GetComponent<Outline>().effectColor = new Color(0, 0, 0, 0.5f);
            _lastTouchedPane = null;
        }

        /// <summary>
        /// Open the _optionsPanel
        /// </summary>
        public void ShowOptionsPanel()
        {
            // Stops player controls, disables reload and home, and hides the enemy panel. The
            // options button itself stays interactable.
            FindObjectOfType<AudioManager>().Play("optionBtnOpen");
            _levelManager.arePlayerControlsHandled = false;
            _reloadBtn.interactable = false;
            _homeBtn.interactable = false;
            _enemyIconsPanel.SetActive(false);

            // The sliders are loaded from the stored volumes before the panel shows.
            // HideOptionsPanel writes them back.
            musicSlider.value = GodManager._managerInstance.MusicVolume;
            SFXSlider.value = GodManager._managerInstance.SFXVolume;

            foreach (Transform child in _optionsPanel.transform)
            {
                // Only a child named exactly "BloodBtn" is updated. Its sprite mirrors
                // isBloodActivated.
                if (child.gameObject.name == "BloodBtn")
                {
                    if (GodManager._managerInstance.isBloodActivated)
                    {
                        child.GetComponent<Image>().sprite = _fullChekBtnSprite;
                    }
                    else
                    {
                        child.GetComponent<Image>().sprite = _emptyChekBtnSprite;
                    }
                }
            }

            _optionsPanel.SetActive(true);
        }

        /// <summary>
        /// Hide the _optionsPanel
        /// </summary>
        public void HideOptionsPanel()
        {
            // Copies the slider values to GodManager before saving and before reapplying the music
            // volume. It then undoes the locks set by ShowOptionsPanel.
            FindObjectOfType<AudioManager>().Play("btnClose");
            GodManager._managerInstance.MusicVolume = musicSlider.value;
            GodManager._managerInstance.SFXVolume = SFXSlider.value;
            GodManager._managerInstance.SavePlayerSoundPref();
            FindObjectOfType<AudioManager>().ChangeMusicVolume("mainSoundtrack");
            _optionsPanel.SetActive(false);
            _reloadBtn.interactable = true;
            _homeBtn.interactable = true;
            _enemyIconsPanel.SetActive(true);
            _levelManager.arePlayerControlsHandled = true;
        }

        /// <summary>
        /// Open the _homePanel
        /// </summary>
        public void OpenHomePanel()
        {
            // Locks controls, reload, options and the enemy panel while the home panel is open.
            // HideHomePanel undoes these and also re-enables home.
            FindObjectOfType<AudioManager>().Play("shopBtnOpen");
            _levelManager.arePlayerControlsHandled = false;
            _homePanel.SetActive(true);
            _reloadBtn.interactable = false;
            _optionsBtn.interactable = false;
            _enemyIconsPanel.SetActive(false);
        }

        /// <summary>
        /// Close the _homePanel
        /// </summary>
        public void HideHomePanel()
        {
            FindObjectOfType<AudioManager>().Play("btnClose");
            _homePanel.SetActive(false);
            _reloadBtn.interactable = true;
            _optionsBtn.interactable = true;
            _homeBtn.interactable = true;
            _enemyIconsPanel.SetActive(true);
            _levelManager.arePlayerControlsHandled = true;
        }

        /// <summary>
        /// Open the shop panel
        /// </summary>
        public void OpenShopPanel()
        {
            // Performs the same steps as OpenHomePanel on the same _homePanel, with a different
            // order of calls.
            FindObjectOfType<AudioManager>().Play("shopBtnOpen");
            _levelManager.arePlayerControlsHandled = false;
            _homePanel.SetActive(true);
            _reloadBtn.interactable = false;
            _enemyIconsPanel.SetActive(false);
            _optionsBtn.interactable = false;
        }

        /// <summary>
        /// Close the shop panel
        /// </summary>
        public void CloseShopPanel()
        {
            // The early return keeps buttons locked and controls off after a loss, so only the
            // panel is closed. The home button is not touched here.
            FindObjectOfType<AudioManager>().Play("btnClose");
            _homePanel.SetActive(false);

            if(_loosePanel.activeInHierarchy)
            {
                return;
            }

            _reloadBtn.interactable = true;
            _optionsBtn.interactable = true;
            _enemyIconsPanel.SetActive(true);
            _levelManager.arePlayerControlsHandled = true;
        }

        /// <summary>
        /// Launch the BugReport
        /// </summary>
        public void BugReport()
        {
            // The subject and body are passed through GodManager's GetEscapeURL, then joined into
            // a mailto link that Application.OpenURL hands to the platform's mail handler.
            FindObjectOfType<AudioManager>().Play("bugReportBtn");
            string recipient = "support@gamestudio.example";
            string sub = GodManager._managerInstance.GetEscapeURL("[Bug Report] - RollShot");
            string body = GodManager._managerInstance.GetEscapeURL("Hi Rollshot's developpers! \r\n" +
                "\n" +
                " [Enter details of the problem or bug and how to reproduce it here]");

            Application.OpenURL("mailto:" + recipient + "?subject=" + sub + "&body=" + body);
        }

        /// <summary>
        /// Disable or enable blood
        /// </summary>
        public void HandleBloodBtn()
        {
            FindObjectOfType<AudioManager>().Play("bloodBtn");
            // Must be called from the blood button's click, because it changes the sprite of
            // EventSystem's currently selected object. The flag is flipped and stored under the
            // PlayerPrefs key "IsBloodActivated" as 1 or 0.
            if (GodManager._managerInstance.isBloodActivated)
            {
                GameObject currentGameObj = EventSystem.current.currentSelectedGameObject;
                currentGameObj.GetComponent<Image>().sprite = _emptyChekBtnSprite;
                GodManager._managerInstance.isBloodActivated = false;
                PlayerPrefs.SetInt("IsBloodActivated", 0);
            }
            else
            {
                GameObject currentGameObj = EventSystem.current.currentSelectedGameObject;
                currentGameObj.GetComponent<Image>().sprite = _fullChekBtnSprite;
                GodManager._managerInstance.isBloodActivated = true;
                PlayerPrefs.SetInt("IsBloodActivated", 1);
            }
        }

        /// <summary>
        /// Setup the state of the homePanel objects on level load
        /// </summary>
        public void SetupShopPanel()
        {
            // Called once from Start. When the player owns the ads remover, the first Button under
            // each child named "AdsRemoverPane" is disabled and relabelled.
            if(GodManager._managerInstance.playerData._hasAdsRemover)
            {
                foreach (Transform child in _homePanel.transform)
                {
                    if (child.name == "AdsRemoverPane")
                    {
                        Button btn = child.GetComponentInChildren<Button>();
                        btn.interactable = false;

                        btn.gameObject.GetComponentInChildren<Text>().fontSize = 27;                        
                        btn.gameObject.GetComponentInChildren<Text>().text = "Activated";
                    }
                }
            }
        }

    }
}

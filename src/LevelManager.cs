/*
 * Runs one level from its opening to its win or loss. When the intro is on, Start hides the floor
 * blocks, enemies and player. FixedUpdate then brings them back in order: floor packets rise one
 * after another, enemies drop, then the player drops, and controls unlock after a short delay.
 * Update reads touch input through HandleTouch while controls are on and the player is not moving,
 * and it checks for the end of the level. A win unlocks the next level, scores stars from the
 * action count and saves the player data. The end screens and the scene-changing button handlers
 * finish the flow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Rollshot{
   public class LevelManager : MonoBehaviour
   {
        /// <summary>
        /// Level number used as the key in the saved lock and star dictionaries, and for the
        /// tutorial checks on levels 1, 2 and 5.
        /// </summary>
        [Header("Level system parameters")]
        [SerializeField][Range(1, 50)]private int _levelNumber; 
        //Start of level flow
        public UIManager _UIManager;
        //Controls and camera zoom cariables
        [Header("Controls & Camera parameters")]
        [SerializeField][Tooltip("How fast the camera is zooming in or out")][Range(0.0f, 0.1f)]
        private float _orthoZoomSpeed = 0.02f;
        /// <summary>
        /// Bounds the pinch zoom clamps the orthographic size to, applied after each change in
        /// HandleTouch.
        /// </summary>
        [SerializeField][Range(1, 10)]private float _minOrthoZoom = 3;
        [SerializeField][Range(1, 10)]private float _maxOrthoZoom = 6;
        /// <summary>
        /// Star thresholds are built from this value plus a slack of 3 actions; see the win branch
        /// in Update.
        /// </summary>
        [SerializeField][Range(1, 500)]private int _minPlayerActionsToWin = 1;
        //Variables to handle touch inputs
        private float _minSwipeDist = 120.0f;
        /// <summary>
        /// A swipe counts only if the finger moves more than _minSwipeDist pixels in under this
        /// many seconds since TouchPhase.Began.
        /// </summary>
        private float _maxSwipeTime = 2.0f;
        private float _fingerStartTime;
        private Vector2 _fingerStartPos = Vector2.zero;
        private bool _isTouching;
        /// <summary>
        /// Nothing in this class sets this to true, so the early return in HandleTouch that depends
        /// on it does not trigger from here.
        /// </summary>
        private bool _hasTouchStartedOnUI = false;
        private Touch _touchOnUITrack;
        /// <summary>
        /// Off during the intro and after the level ends; DelayPlayerStart turns it back on once
        /// the player has landed.
        /// </summary>
        private bool _arePlayerControlsHandled = true; //Needed to handle controls during scene intro
        //World section
        private GameObject _cameraController;
        /// <summary>
        /// Taken from the first child of the object tagged CameraController; pinch zoom changes its
        /// orthographicSize.
        /// </summary>
        private Camera _mainCamera;
        //Player section
        private GameObject _playerObject;
        private PlayerManager _playerManager;
        private UnityEvent _playerEvent;
        private Vector3 _previousPlayerPosition;
        private FacingDirection _playerDirection;
        private bool _doMove = false;
        private Vector3 _goal;
        private float _moveSpeed;
        //Handle last melee attack timing
        private float _lastAttackStartTime = 0;
        //Intro scene
        private float _blocSquareUnderWaterDepth = 1.2f;
        private bool _isTerrainReady = false;
        private bool _isEnemyReady = false;
        private bool _isPlayerReady = false;
        /// <summary>
        /// Key of the floor packet being raised now; FixedUpdate moves it forward one packet at a
        /// time.
        /// </summary>
        private int _dictioCounterIndex = 0;
        /// <summary>
        /// Floor blocks grouped by key. Start and FixedUpdate read the keys 0 to Count-1 in turn,
        /// so a key outside that range is never lowered or raised.
        /// </summary>
        private SortedDictionary< int, List<GameObject>> _squareBlocDictio;
        private bool _isSquareReplaced = false;
        /// <summary>
        /// Start writes this for every lowered block, so it keeps the original position of the last
        /// one. Its y is the height every packet rises to.
        /// </summary>
        private Vector3 _initialSquaresPos;
        private List<GameObject> _enemyList;
        private bool _isEnemyPosSaved = false;
        /// <summary>
        /// Enemies start this far above their place and fall back to _enemyInitialYpos, the y of
        /// the first active enemy found.
        /// </summary>
        private float _enemyAirDropHeight = 1.0f;
        private float _enemyInitialYpos;
        /// <summary>
        /// Number of active enemies left; the win check in Update fires when this reaches 0. It is
        /// public through enemyCount, so other code can change it.
        /// </summary>
        private int _enemyCount = 0;
        private float _playerAirDropHeight = 2.0f;
        private Vector3  _playerInitPos;
        //Level End
        private bool _isLevelOver = false;
        //Updating stats
        private int _playerActionsCounter = 0;
        /// <summary>
        /// Stars earned in this run (1 to 3). It is set only on a win and is read through
        /// levelsStarsWin.
        /// </summary>
        private int _levelStarsWin = 0;
        private PlayerData _playerData;
        private DictBool _levelsLocksDict;
        private DictInt _levelsStarsDict;
        /// <summary>
        /// Tutorial progress flags. Awake sets all three when PlayerPrefs "IsTutorialDone" is
        /// non-zero. Otherwise level 2 moves from the zoom step to the swipe-down step in
        /// HandleTouch.
        /// </summary>
        private bool _isLevelUnlockReward = false;
        private bool _isTutorialDone = false;
        private bool _isFirstZoomDone = false;
        private bool _isFirstSwipeDownDone = false;

        //Getters & Setters
        public int levelNb {
            get { return _levelNumber; }
        }
        public bool arePlayerControlsHandled {
            get { return _arePlayerControlsHandled; }
            set { _arePlayerControlsHandled = value; }
        }
        public int enemyCount {
            get {return _enemyCount; }
            set {_enemyCount = value; }
        }
        public int playerActionsCounter {
            get {return _playerActionsCounter; }
            set {_playerActionsCounter = value; }
        }
        public int levelsStarsWin {
            get { return _levelStarsWin; }
        }

        #region  Engine function
        /// <summary>
        /// Gets the player, camera and saved data, and records this level as the last one played.
        /// Reading PlayerPrefs here lets a finished tutorial hide the tutorial canvas on levels 1
        /// and 2 before the first frame.
        /// </summary>
        private void Awake(){
            _playerObject = GameObject.FindGameObjectWithTag("Player");
            _playerManager = _playerObject.GetComponent<PlayerManager>();
            _cameraController = GameObject.FindGameObjectWithTag("CameraController");
            _mainCamera = _cameraController.transform.GetChild(0).GetComponent<Camera>();
            _playerData = GodManager._managerInstance.playerData;
            //Updating last played level
            _playerData._lastPlayedLevelIndex = levelNb;
            GodManager._managerInstance.SavePlayerData(_playerData);
            arePlayerControlsHandled = true;

            //Handling Tutorial
            if(PlayerPrefs.GetInt("IsTutorialDone") != 0){
                _isTutorialDone = true;
                _isFirstSwipeDownDone = true;
                _isFirstZoomDone = true;
            }
            //Setting up the tutorial for level 1 and 2
            if(_levelNumber == 1 || _levelNumber == 2){
                //The tutorial map and hint are hidden once the tutorial is done
                if(_isTutorialDone){
                    GameObject.FindGameObjectWithTag("CameraCanvas").SetActive(false);
                }
            }   
            
        }
        /// <summary>
        /// The player's scene position is stored first because both the player drop and
        /// ShowGroundTarget need it. With the intro on, the UI and controls are locked and all
        /// intro objects are moved out of place. Without it, only active enemies are counted and
        /// the ground target shows at once.
        /// </summary>
        private void Start(){
            _playerInitPos = _playerObject.transform.position;
            //Level specific start settings for intro
            if(GodManager._managerInstance.isIntroActivated){
                _UIManager.LockUI();
                arePlayerControlsHandled = false;
                //Squares intro
                _squareBlocDictio = ForbiddenTiles.GetSquareBlocs();
                // Lowers every floor block by _blocSquareUnderWaterDepth so FixedUpdate can raise
                // them packet by packet.
                for(int i = 0; i <= _squareBlocDictio.Count - 1; i++){
                    List<GameObject> tempList = new List<GameObject>();
                    if(_squareBlocDictio.TryGetValue(i, out tempList)){
                        foreach(GameObject floor in tempList){
                            _initialSquaresPos = floor.transform.position;
                            Vector3 newFloorPos = floor.transform.position;
                            newFloorPos.y -= _blocSquareUnderWaterDepth;
                            floor.transform.position = newFloorPos;
                        }
                    }
                }
                //Enemies intro
                _enemyList = new List<GameObject>();
                // Only active enemies take part: each is listed, hidden and lifted
                // _enemyAirDropHeight above its place. _enemyCount then matches the number that
                // will fall in.
                foreach(Transform obj in GameObject.FindGameObjectWithTag("EnemyContainer").transform){
                    if(obj.gameObject.activeInHierarchy){
                        _enemyList.Add(obj.gameObject);
                        if(!_isEnemyPosSaved){
                            // The first active enemy's height is used as the landing y for every
                            // enemy.
                            _enemyInitialYpos = _enemyList[0].transform.position.y;
                            _isEnemyPosSaved = true;
                        }
                        obj.gameObject.SetActive(false);
                        obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y + _enemyAirDropHeight, obj.transform.position.z);
                    }
                }
                _enemyCount = _enemyList.Count;
                //Player Intro
                _playerObject.SetActive(false);
                // Hidden and raised _playerAirDropHeight above its start, to be shown again when
                // the enemies land.
                _playerObject.transform.position = new Vector3(_playerObject.transform.position.x, _playerInitPos.y + _playerAirDropHeight, _playerObject.transform.position.z);
            }
            else if(!GodManager._managerInstance.isIntroActivated){
                //If we're not in the intro, terrain is ready
                foreach(Transform enemy in GameObject.FindGameObjectWithTag("EnemyContainer").transform){
                    if(enemy.gameObject.activeInHierarchy){
                        _enemyCount++;
                    }
                }
                _UIManager.ShowGroundTarget(_playerInitPos);
            }
            // Music starts after a 0.15 s delay through Invoke.
            Invoke("DelayPlaySoundtrack", 0.15f);
        }
        /// <summary>
        /// Input is skipped while the player is moving, so a swipe cannot queue a second move. The
        /// end checks are guarded by _isLevelOver, so each end branch runs only once.
        /// </summary>
        private void Update(){
            //Handle player control & keep track of feedback instead of giving an input multiple times
            if(_arePlayerControlsHandled && !_playerManager.doMove)
                HandleTouch();
            
            //Check for LEVEL ENDS
            //---LEVEL WIN---
            //Checking that there are no more enemies + player is ok + level is'nt already over
            if(_enemyCount == 0 && _playerManager.isAlive && !_isLevelOver){
                // Win path: lock controls, then save the next level's unlock and this level's
                // stars. Then fade the music and show the win UI after 2 s.
                arePlayerControlsHandled = false;
                _isLevelOver = true;
                //Saving next level unlock
                _playerData = GodManager._managerInstance.playerData;
                _levelsLocksDict = BinarySerialisation.ByteArrayToObject<DictBool>(_playerData._LevelsLockStatusBytesArray);
                _levelsStarsDict = BinarySerialisation.ByteArrayToObject<DictInt>(_playerData._LevelsStarsBytesArray);
                // The next level is unlocked only if its key already exists in the lock
                // dictionary. The last level has no next key, so nothing changes there.
                if((_playerData._LevelsLockStatusBytesArray != null) && (_levelsLocksDict.ContainsKey(levelNb + 1))){
                    _levelsLocksDict[levelNb + 1] = true;
                    _playerData._LevelsLockStatusBytesArray = BinarySerialisation.ObjectToByteArray<DictBool>(_levelsLocksDict);
                }
                //Awarding stars depending on how many actions where done
                if(_playerActionsCounter <= _minPlayerActionsToWin + 3){
                    _levelsStarsDict[levelNb] = 3;
                    _levelStarsWin = 3;
                }
                else if(_playerActionsCounter <= (_minPlayerActionsToWin + 3) * 1.5){
                    _levelsStarsDict[levelNb] = 2;
                    _levelStarsWin = 2;
                }
                else{
                    _levelsStarsDict[levelNb] = 1;
                    _levelStarsWin = 1;
                }
                //Updating only if better than saved info
                DictInt savedStartInfo = BinarySerialisation.ByteArrayToObject<DictInt>(_playerData._LevelsStarsBytesArray);
                if(savedStartInfo[levelNb] < _levelsStarsDict[levelNb])
                    _playerData._LevelsStarsBytesArray = BinarySerialisation.ObjectToByteArray<DictInt>(_levelsStarsDict);
                //Updating last played level, if not last
                if(_playerData._lastPlayedLevelIndex + 1 <= _levelsLocksDict.Count)
                    _playerData._lastPlayedLevelIndex += 1;
                GodManager._managerInstance.SavePlayerData(_playerData);
                //Sound FX
                FindObjectOfType<AudioManager>().FadeOutSound("mainSoundtrack", 2f);
                //Handling Tutorial
                //We hide the tutorial map and hint
                if((_levelNumber == 1) && (!_isTutorialDone)){
                    GameObject.FindGameObjectWithTag("CameraCanvas").SetActive(false);
                }
                // PrepareWinEnd runs 2 s later, which matches the music fade-out.
                Invoke("PrepareWinEnd", 2f);                
            }
            //---LEVEL LOOSE---
            //Checking that player is dead + level is'nt already
            else if(!_playerManager.isAlive && !_isLevelOver){
                // Loss path: same locking and fade as a win, but nothing is saved.
                arePlayerControlsHandled = false;
                _isLevelOver = true;
                //Sound FX
                FindObjectOfType<AudioManager>().FadeOutSound("mainSoundtrack", 2f);
                Invoke("PrepareLooseEnd", 2f);
            }
        }
        /// <summary>
        /// Plays the intro animation in three steps, each held back until the one before is done.
        /// First the floor packets rise in key order, then the enemies fall, then the player falls.
        /// Nothing here runs when the intro is off.
        /// </summary>
        private void FixedUpdate(){
            //INTRO
            if(!_isTerrainReady && GodManager._managerInstance.isIntroActivated){
                //Dictio items are appearing one after another
                List<GameObject> tempList = new List<GameObject>();
                // Raises the current packet by 4 units per second. Once any of its blocks reaches
                // the target y, all of the packet snaps to that y, a sound plays and the next
                // packet starts.
                if(_squareBlocDictio.TryGetValue(_dictioCounterIndex, out tempList)){
                    _isSquareReplaced = false;
                    //Objects per packet
                    foreach(GameObject floor in tempList){
                        if(floor.transform.position.y < _initialSquaresPos.y){
                            floor.transform.Translate(Vector3.up * Time.deltaTime * 4.0f);
                        }
                        else{
                            FindObjectOfType<AudioManager>().Play("levelCubeRow");
                            if(!_isSquareReplaced){
                                foreach(GameObject floor2 in tempList){
                                    Vector3 newFinalPos = new Vector3(floor2.transform.position.x, _initialSquaresPos.y , floor2.transform.position.z);
                                    floor2.transform.position = newFinalPos;
                                }
                               _isSquareReplaced = true;
                            }
                            // The break below stops the loop after this packet is moved forward,
                            // so each physics step handles at most one packet finishing.
                            _dictioCounterIndex += 1;
                            // The last packet is done: the terrain is ready, the enemies reappear
                            // with their Fall animation and the ground target shows.
                            if(_dictioCounterIndex >= _squareBlocDictio.Count){
                                _isTerrainReady = true;
                                //Enemies are put back into place
                                foreach(GameObject enemy in _enemyList){
                                    enemy.SetActive(true);
                                    enemy.GetComponent<Animator>().SetTrigger("Fall");
                                }
                                _UIManager.ShowGroundTarget(_playerInitPos);
                            }
                            break;
                        }
                    }
                }
            }
            else if(_isTerrainReady && GodManager._managerInstance.isIntroActivated){
                //ENEMIES
                if(!_isEnemyReady){
                    // Each enemy falls at 3.8 units per second until it reaches the saved y. Then
                    // it is snapped there and gets the Land trigger. That landing marks the
                    // enemies ready and brings the player back with the pop sound.
                    foreach(GameObject obj in _enemyList){
                        if(obj.transform.position.y > _enemyInitialYpos){
                            obj.transform.Translate(Vector3.down * Time.deltaTime * 3.8f);
                        }
                        else{
                            obj.transform.position = new Vector3(obj.transform.position.x, _enemyInitialYpos, obj.transform.position.z);
                            obj.GetComponent<Animator>().SetTrigger("Land");
                            _isEnemyReady = true;
                            //Player is put back into place
                            _playerObject.SetActive(true);
                            FindObjectOfType<AudioManager>().Play("playerPop");
                            _playerObject.GetComponent<Animator>().SetTrigger("Fall");
                        }
                    }
                }
                //PLAYER
                else if(_isEnemyReady && !_isPlayerReady && GodManager._managerInstance.isIntroActivated){
                    // The player falls at 3.5 units per second to its start y. DelayPlayerStart
                    // then runs 0.3 s after landing, and _isPlayerReady stops this branch from
                    // running again.
                    if(_playerObject.transform.position.y > _playerInitPos.y){
                        _playerObject.transform.Translate(Vector3.down * Time.deltaTime * 3.5f);
                    }
                    else{
                        _playerObject.GetComponent<Animator>().SetTrigger("Land");
                        Invoke("DelayPlayerStart", 0.3f);
                        _isPlayerReady = true;
                    }
                }
            }
        }
        
        #endregion
        #region Class methods

        /// <summary>
        /// Turns touches into game actions. One finger gives a swipe, which moves the player one
        /// cell on the dominant axis, or a tap, which attacks. Two fingers pinch-zoom the
        /// orthographic camera. Touches over UI are ignored. Single-finger input waits until half
        /// of the attack clip length (length × anim speed × 0.5) has passed since the last attack.
        /// </summary>
        private void HandleTouch(){
            float attackDuration = Time.time - _lastAttackStartTime;
            float playerAttackClipLength = (_playerManager.attackLength * _playerManager.attackAnimSpeed) * 0.5f;

            //Check if last touch was on UI to deal with scene specific things
            if((Input.touchCount > 0) && (Input.touchCount > 0)){
                // Returns when the first touch is over a UI element, so pressing a button does not
                // also move or attack.
                if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)){
                    return;
                }
            }
            if(_hasTouchStartedOnUI){
                return;
            }
            //Player cannot call an action while fighting, 1 action by swipe
            if(Input.touchCount == 1 && attackDuration > playerAttackClipLength){
                
                //Level 2 tutorial about swipe action and zoom will block player's actions
                if((_levelNumber == 2) && (!_isFirstZoomDone)){
                    return;
                }

                Touch fingerInput = Input.GetTouch(0);
                switch(fingerInput.phase){
                    case TouchPhase.Began:
                        _isTouching = true;
                        _fingerStartTime = Time.time;
                        _fingerStartPos = fingerInput.position;
                        break;
                    case TouchPhase.Canceled:
                        _isTouching = false;
                        break;
                    // Checks for a swipe while the finger moves. Example: a move of (150, -40) px
                    // in 0.3 s is longer than 120 px and dominant on x with a positive sign, so
                    // NextMove(1, 0) runs. _isTouching is cleared so the same drag cannot fire
                    // another move.
                    case TouchPhase.Moved:
                        float gestTime = Time.time - _fingerStartTime;
                        float gestDist = (fingerInput.position - _fingerStartPos).magnitude;
                        Vector2 directionVect = fingerInput.position - _fingerStartPos;
                        //Used to shoot straight in the cliked direction
                        Vector2 direction = Vector2.zero;
                        if(_isTouching && gestTime < _maxSwipeTime && gestDist > _minSwipeDist){
                            // Only one axis is kept, so direction is a pure unit vector and only
                            // one of the two action blocks below runs.
                            if(Mathf.Abs(directionVect.x) > Mathf.Abs(directionVect.y)){
                                //Mathf.Sign return the sign of a float +1 is >= 0.0f & -1 < 0.0f
                                direction = Vector2.right * Mathf.Sign(directionVect.x);
                            }
                            else{
                                direction = Vector2.up * Mathf.Sign(directionVect.y);
                            }
                            //Horizontal action
                            if(direction.x != 0){
                                if(direction.x > 0){
                                    _isTouching = false;
                                    _playerManager.NextMove(1, 0);
                                }
                                else{
                                    _isTouching = false;
                                    _playerManager.NextMove(-1, 0);
                                }
                            }
                            //Vertical action
                            if(direction.y != 0){
                                if(direction.y > 0){
                                    _isTouching = false;
                                    _playerManager.NextMove(0, 1);
                                }
                                else{
                                    _isTouching = false;
                                    _playerManager.NextMove(0, -1);
                                    //Handling tutoriel steps
                                    if((!_isTutorialDone) && (_levelNumber == 2) && (_isFirstZoomDone) && (!_isFirstSwipeDownDone)){
                                        _isFirstSwipeDownDone = true;
                                        GameObject cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");
                                        cameraCanvas.SetActive(false);
                                        PlayerPrefs.SetInt("IsTutorialDone", 1);
                                        _isTutorialDone = true;
                                    }
                                }
                            }
                        }
                        break;
                    case TouchPhase.Ended:
                        // On level 2, taps cannot attack until both tutorial steps are done.
                        if(_levelNumber == 2){
                            if((!_isFirstZoomDone) || (!_isFirstSwipeDownDone))
                                return;
                        }
                        // Apply attack
                        float gestDistPlay = (fingerInput.position - _fingerStartPos).magnitude;
                        float attackTimer = Time.time - _lastAttackStartTime;
                        // A release closer than _minSwipeDist to the start point counts as a tap.
                        // It attacks only if minAttackWait has passed. Every object tagged Enemy
                        // is told to react first, then the attack time is stored and the player
                        // attacks.
                        if(gestDistPlay < _minSwipeDist && attackTimer > _playerManager.minAttackWait){
                            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                            foreach(GameObject enemy in enemies){
                                EnemyBehavior enemyBehaviour = enemy.GetComponent<EnemyBehavior>();
                                enemyBehaviour.ReactToPlayerShoot();
                            }
                            _lastAttackStartTime = Time.time;
                            _playerManager.Attack();
                        }
                        _isTouching = false;
                        break;
                }        
            }
            else if(Input.touchCount == 2){
                Touch FirstTouch = Input.GetTouch(0);
                Touch secondTouch = Input.GetTouch(1);

                //Find previous position (last frame) of each finger
                Vector2 firstTouchpreviousPos = FirstTouch.position - FirstTouch.deltaPosition;
                Vector2 secondTouchPreviousPos = secondTouch.position - secondTouch.deltaPosition;
                //Compute the displacement magnitudes and distance separating the two 
                float previousDist = (firstTouchpreviousPos - secondTouchPreviousPos).magnitude;
                float curDis = (FirstTouch.position - secondTouch.position).magnitude;
                //Find deltaMagnitude by deducing cur from prev
                float deltaMagnitudeDis = previousDist - curDis;
                //Checking zoom tutorial step
                //We also need to check at the following condition to know when the tutorial is completed
                if((!_isTutorialDone) && (_levelNumber == 2) && (!_isFirstZoomDone) &&(deltaMagnitudeDis < -40)){
                    _isFirstZoomDone = true;
                    GameObject cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");
                    foreach(Transform obj in cameraCanvas.transform){
                        if(obj.gameObject.name == "ZoomIn"){
                            obj.gameObject.SetActive(false);
                        }
                        if(obj.gameObject.name == "SwipeDown"){
                            obj.gameObject.SetActive(true);
                        }
                    }
                }
                if(_mainCamera.orthographic){
                    //Negative in zoom in , Positive is zoom out, speed as multiplier
                    _mainCamera.orthographicSize += deltaMagnitudeDis * (_orthoZoomSpeed * 0.1f);
                    //Clamp the zoom value when clicks at max so that value not too drasticaly large
                    _mainCamera.orthographicSize = Mathf.Max(_mainCamera.orthographicSize, _minOrthoZoom);
                    _mainCamera.orthographicSize = Mathf.Min(_mainCamera.orthographicSize, _maxOrthoZoom);
                }
            }
        }

        #endregion
        #region Level end Class methods
        private void PrepareWinEnd(){
            _UIManager.HandleWinUI();
        }
        private void PrepareLooseEnd(){
            _UIManager.HandleLooseUI();
        }
        #endregion
        #region Class methods
        /// <summary>
        /// Called by Invoke after the player lands in the intro: it turns controls back on and
        /// unlocks the UI.
        /// </summary>
        private void DelayPlayerStart(){
            arePlayerControlsHandled = true;
            _UIManager.UnlockUI();
            _UIManager.SetupEnemyBarBeforeShowing();
        }
        /// <summary>
        /// On a reload of the same level the soundtrack is unpaused rather than played again.
        /// </summary>
        private void DelayPlaySoundtrack(){
            if(!GodManager._ISSAMELEVELRELOAD){
                FindObjectOfType<AudioManager>().Play("mainSoundtrack");
            }
            else{
                FindObjectOfType<AudioManager>().UnPause("mainSoundtrack");
            }
        }
        #endregion
        #region UI clickable Class methods
        //Next Btn
        public void GoToNextScene(){
            //Active new level menu display link in GodManager
            GodManager._ISSAMELEVELRELOAD = false;
            GodManager._NBOFLEVELDEFEATS = 0;
            //Active intro next level link in GodManager
            GodManager._managerInstance.isIntroActivated = true;
            FindObjectOfType<AudioManager>().Play("mainMenuBtn");
            int activeSceneIndex = SceneManager.GetActiveScene().buildIndex + 1;
            if(SceneManager.sceneCountInBuildSettings > activeSceneIndex){
                SceneManager.LoadScene(activeSceneIndex);
            }
            else{
                SceneManager.LoadScene(0);
            }
        }
        //Retry Btn
        public void ReloadLevel() {
            GodManager._ISSAMELEVELRELOAD = true;
            //Counting defeats from level 5 on
            if(_levelNumber >= 5){
                GodManager._NBOFLEVELDEFEATS ++;
            }
            FindObjectOfType<AudioManager>().Play("restartBtn");
            GodManager._managerInstance.isIntroActivated = false;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        //Level menu Btn
        public void GoToLevelMenu(){
            GodManager._ISSAMELEVELRELOAD = false;
            GodManager._NBOFLEVELDEFEATS = 0;
            FindObjectOfType<AudioManager>().Stop("mainSoundtrack");
            FindObjectOfType<AudioManager>().Play("levelMenuBtn");
            //Active level menu display link in GodManager
            GodManager._ISLEVELMENUNEEDED = true;
            SceneManager.LoadScene(0);
        }
        #endregion
    }
}

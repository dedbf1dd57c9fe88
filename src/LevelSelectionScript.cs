/*
 * Builds the level-select menu from the saved player data. Start reads the lock and star
 * dictionaries and sets up each child button of the pane, whose name is its level number. Unlocked
 * buttons become clickable and show their stars; all others show the locked sprite. The arrow
 * handlers set a target one page away and turn off the level buttons. Update slides the pane there
 * and turns the unlocked buttons back on when it arrives. A level button loads the scene whose
 * build index is its name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Rollshot{
    public class LevelSelectionScript : MonoBehaviour
    {
        [Header("Levels menu General Infos")]
        [Space(10)]
        [Range(1, 10)]public int _nbOfPages = 1;
        //Script working refs
        public RectTransform _btnPaneRect;
        /// <summary>
        /// Its width sets how far one page turn moves the button pane.
        /// </summary>
        public RectTransform _panelMaskRect;
        //Store the page indicator btn in a list
        public RawImage[] _pageIndicatorArray;
        /// <summary>
        /// Pane speed before Update scales it by 100, deltaTime and the canvas scale factor.
        /// </summary>
        public float _btnPanelMoveSpeed = 20.0f;
        //Refs
        private Canvas _menuCanvas;
        //Levels interactable btn
        private List<Button> _levelsInteractBtns;
        //Pane movement
        private int _currentPageIndex = 0;
        /// <summary>
        /// True while the pane slides; the arrows ignore presses until Update clears it.
        /// </summary>
        private bool _isMenuMoving = false;
        private Vector3 _btnPaneTargetPos;
        //Player custom data
        private PlayerData _playerDataCopy;
        private DictBool _levelsLocksDict;
        private DictInt _levelsStarsDict;
        /// <summary>
        /// Scratch references to the star images of the button being set up; they are reassigned
        /// for each unlocked button.
        /// </summary>
        private GameObject _currBtnleftStar;
        private GameObject _currBtnMiddleStar;
        private GameObject _currBtnRightStar;
        [Header("Levels Menu Objects")]
        [Space(10)]
        public Button _leftArrowBtn;
        public Button _rightArrowBtn;
        [Header("Levels Menu Sprites")]
        [Space(10)]
        public Sprite _emptyPageIndicatorSprite;
        public Sprite _fullPageIndicatorSprite;
        public Sprite _lockedLevelSprite;
        public Sprite _fullStarSprite;

        #region  Engine function
        /// <summary>
        /// Every child of the pane must be named with an integer, because int.Parse throws
        /// otherwise. A level missing from the lock dictionary is shown locked, the same as one
        /// saved as locked.
        /// </summary>
        private void Start(){
            _levelsInteractBtns = new List<Button>();
            _menuCanvas = this.gameObject.GetComponentInParent<Canvas>();
            _playerDataCopy = GodManager._managerInstance.playerData;
            _levelsLocksDict = BinarySerialisation.ByteArrayToObject<DictBool>(_playerDataCopy._LevelsLockStatusBytesArray);
            _levelsStarsDict = BinarySerialisation.ByteArrayToObject<DictInt>(_playerDataCopy._LevelsStarsBytesArray);
            //Init Levels btn states
            foreach(Transform levelBtn in _btnPaneRect.gameObject.transform){
                //Display belonging stars
                Button currentbtn = levelBtn.GetComponent<Button>();
                bool isBtnUnlocked;
                //Check if we have element and if level is unLocked, then 
                if(_levelsLocksDict.TryGetValue(int.Parse(levelBtn.name), out isBtnUnlocked)){
                    if(isBtnUnlocked){
                        currentbtn.interactable = true;
                        _levelsInteractBtns.Add(currentbtn);
                        foreach(Transform star in currentbtn.transform){
                            if(star.name == "LeftStar"){
                                _currBtnleftStar = star.gameObject;
                            }
                            if(star.name == "MiddleStar"){
                                _currBtnMiddleStar = star.gameObject;
                            }
                            if(star.name == "RightStar"){
                                _currBtnRightStar = star.gameObject;
                            }
                        }
                        // The star count fills the left, middle and right stars in order. A count
                        // of 0 or any value other than 1 to 3 leaves all three empty.
                        int starNb = _levelsStarsDict[int.Parse(levelBtn.name)];
                        if(starNb == 1){
                            _currBtnleftStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                        }
                        else if(starNb == 2){
                            _currBtnleftStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                            _currBtnMiddleStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                        }
                        else if(starNb == 3){
                            _currBtnleftStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                            _currBtnMiddleStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                            _currBtnRightStar.GetComponent<RawImage>().texture = _fullStarSprite.texture;
                        }
                    }
                    else{
                        // Locked levels hide their star children and change the button sprite.
                        currentbtn.interactable = false;
                        foreach(Transform star in currentbtn.transform){
                            star.gameObject.SetActive(false);
                        }
                        currentbtn.GetComponent<Image>().sprite = _lockedLevelSprite;
                    }
                }
                else{
                    currentbtn.interactable = false;
                    foreach(Transform star in currentbtn.transform){
                        star.gameObject.SetActive(false);
                    }
                    currentbtn.GetComponent<Image>().sprite = _lockedLevelSprite;
                }
            }
            //Init arrow btn
            _leftArrowBtn.interactable = false;
        }
        /// <summary>
        /// Moves the pane toward the target at a speed that scales with frame time and canvas
        /// scale. Example: 20 × 100 × 0.016 × 1 = 32 units in one frame. Within 0.1 on x, the slide
        /// ends and the unlocked buttons turn back on.
        /// </summary>
        private void Update(){
            if(_isMenuMoving){
            float scaledBtnPanelSpeed = _btnPanelMoveSpeed * 100f * Time.deltaTime * _menuCanvas.scaleFactor;
            _btnPaneRect.position = Vector3.MoveTowards(
                _btnPaneRect.position,
                _btnPaneTargetPos,
                scaledBtnPanelSpeed
            );
            float posDist = Mathf.Abs(_btnPaneTargetPos.x - _btnPaneRect.position.x);
            if(posDist < 0.1f){
                _isMenuMoving = false;
                foreach(Button levelBtn in _levelsInteractBtns){
                    levelBtn.interactable = true;
                }
            }
            }
        }
        
        #endregion
        #region Class methods
        
        /// <summary>
        /// The clicked button is read from the EventSystem selection, and its name is used as the
        /// build index of the scene to load. A name that does not parse only logs an error.
        /// </summary>
        public void HandleLevelBtn(){
            GameObject button = EventSystem.current.currentSelectedGameObject;
            string levelNumber = button.name;
            int levelIndex;
            bool success = int.TryParse(levelNumber, out levelIndex);
            if(success){
                FindObjectOfType<AudioManager>().Play("mainMenuBtn");
                FindObjectOfType<AudioManager>().FadeOutSound("menuSoundtrack", 1.0f);
                SceneManager.LoadScene(levelIndex);
            }
            else{
                Debug.LogError("Something went wrong with the level btn name!");
            }
        }
        #endregion
        #region UI clickable Class methods
        //Level select arrow Btn
        public void HandleLeftArrowTouch(){
            //Arrow block when on ground \ while panel moving
            if(_currentPageIndex == 0 || _isMenuMoving){
                return;
            }
            FindObjectOfType<AudioManager>().Play("levelSelectionArrow");
            _btnPaneTargetPos = new Vector3(_btnPaneRect.position.x + ((_panelMaskRect.sizeDelta.x) * _menuCanvas.scaleFactor), _btnPaneRect.position.y, _btnPaneRect.position.z);
            _isMenuMoving = true;
            //Screen Indicator Update
            _pageIndicatorArray[_currentPageIndex].texture = _emptyPageIndicatorSprite.texture;
            _currentPageIndex--;
            _pageIndicatorArray[_currentPageIndex].texture = _fullPageIndicatorSprite.texture;
            foreach(Button levelBtn in _levelsInteractBtns){
                levelBtn.interactable = false;
            }
            if(_currentPageIndex <= 0){
                _leftArrowBtn.interactable = false;
            }
            else{
                _leftArrowBtn.interactable = true;
            }
            if(_currentPageIndex >= _nbOfPages - 1){
                _rightArrowBtn.interactable = false;
            }
            else{
                _rightArrowBtn.interactable = true;
            }
            FindObjectOfType<AudioManager>().Play("levelSelectionPage");
        }
        //Level select arrow Btn
        public void HandleRightArrowTouch(){
            //Arrow block when on max ground \ while panel moving
            if(_currentPageIndex == _nbOfPages - 1 || _isMenuMoving){
                return;
            }
            FindObjectOfType<AudioManager>().Play("levelSelectionArrow");
            _btnPaneTargetPos = new Vector3(_btnPaneRect.position.x - ((_panelMaskRect.sizeDelta.x) * _menuCanvas.scaleFactor), _btnPaneRect.position.y, _btnPaneRect.position.z);
            _isMenuMoving = true;
            //Screen Indicator Update
            _pageIndicatorArray[_currentPageIndex].texture = _emptyPageIndicatorSprite.texture;
            _currentPageIndex++;
            _pageIndicatorArray[_currentPageIndex].texture = _fullPageIndicatorSprite.texture;
            foreach(Button levelBtn in _levelsInteractBtns){
                levelBtn.interactable = false;
            }
            if(_currentPageIndex <= 0){
                _leftArrowBtn.interactable = false;
            }
            else{
                _leftArrowBtn.interactable = true;
            }
            if(_currentPageIndex >= _nbOfPages - 1){
                _rightArrowBtn.interactable = false;
            }
            else{
                _rightArrowBtn.interactable = true;
            }
            FindObjectOfType<AudioManager>().Play("levelSelectionPage");
        }
        #endregion
    }
}

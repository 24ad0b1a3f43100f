/*
 * Runs the lighting stage as a short chain of taps and tweens. Begin raises _desk to the top of
 * the draw order and slides the grill frame in. A tap on the grill button tilts it and flies the
 * lighter in. A tap on the igniter shows the fires in fireList one after another, 0.5 apart. The
 * lighter is sent out after the third fire, and GameFinishStep is dispatched once the last fire is
 * shown. While enabled, the step also handles CornMakeMoveGridiron, which CornMakeStep4
 * dispatches, to slide the grill frame and desk away.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class CornMakeStep3 : BaseStep
{
        [SerializeField]
        [Tooltip("烤架")]
        private RectTransform _gridiron;
        [SerializeField]
        private RectTransform _desk;
        [SerializeField]
        private RectTransform _lighter;
        [SerializeField]
        private Button _grillButton;
        [SerializeField]
        [Tooltip("打火按钮")]
        private Button _igniterButton;
        [SerializeField]
        private List<RectTransform> fireList = new List<RectTransform>();
        /// <summary>
        /// Index of the next fire that ShowFire will show; it is reset to 0 on each igniter tap.
        /// </summary>
        private int index;

        #region implemented abstract members of Step
        protected override void Start()
        {
                base.Start();
                _grillButton.onClick.AddListener(grillButtonClickHandler);
                _igniterButton.onClick.AddListener(igniterButtonClickHandler);
        }

        /// <summary>
        /// Listens for the move-away event sent when the roasting step ends, each time the step is
        /// shown, as OnDisable stops it.
        /// </summary>
        protected override void OnEnable()
        {
                base.OnEnable();
                Messenger.AddListener("CornMakeMoveGridiron", moveGridiron);
        }

        public override void Begin()
        {					
                base.Begin();
                beginAnimation();
        }

        /// <summary>
        /// Puts back the sibling order and the grill and igniter button states so the step starts
        /// again as it did the first time.
        /// </summary>
        protected override void OnDisable() 
        {
                base.OnDisable();		
                _desk.SetAsFirstSibling();
                _grillButton.enabled = true;
                _igniterButton.enabled = true;
                _grillButton.GetComponent<Image>().raycastTarget = true;
                Messenger.RemoveListener("CornMakeMoveGridiron", moveGridiron);
        }
        #endregion

        private void beginAnimation()
        {
                // Making _desk the last sibling draws it over its siblings while this step runs.
                _desk.SetAsLastSibling();
                _gridiron.transform.DOLocalMove(new Vector3(6, -193), 1.5f).OnComplete(() => {
                        FingerView.Instance.ShowFinger(_gridiron.transform.position, 0f);
                });
        }


        private void grillButtonClickHandler()
        {
                FingerView.Instance.Hide();
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Hit);
                _grillButton.enabled = false;
                // Both the button and its Image raycast target are switched off, so the grill
                // takes no further tap until OnDisable turns them back on.
                _grillButton.GetComponent<Image>().raycastTarget = false;
                _grillButton.transform.DOLocalRotate(new Vector3(45, 0, 0), 0.7f).OnComplete(() => {
                        _lighter.gameObject.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
                        Vector3[] paths = new Vector3[] {
                                new Vector3(-773, 139, 0),
                                new Vector3(-582, 362, 0),
                                new Vector3(-370, 591, 0),
                                new Vector3(1f, 689, 0),
                                new Vector3(295, 553, 0),
                                new Vector3(459, 237, 0),
                                new Vector3(382, 33, 0),
                                new Vector3(75, -50, 0),
                        };

                        // The lighter flies in along eight straight-segment points and ends at
                        // (75, −50). The finger hint then appears just off its position to invite
                        // the igniter tap.
                        _lighter.transform.DOLocalPath(paths, 0.8F, PathType.Linear, PathMode.Full3D, 10).OnComplete(() => {
                                FingerView.Instance.ShowFinger(_lighter.transform.position - new Vector3(-0.3f,0.8f), 0f);
							
                        });
                });	

        }

        private void igniterButtonClickHandler() {
                // Restarts the flame count from the first entry; the button is turned off so a
                // second tap cannot start a second chain of flames.
                index = 0;
                _igniterButton.enabled = false;
                FingerView.Instance.Hide();
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_LightCandle);
                // The lighter's first child is switched on, and every fire is hidden first so the
                // sequence always starts from none.
                _lighter.gameObject.transform.GetChild(0).gameObject.SetActive(true);
                for (int i = 0; i < fireList.Count; i++) {
                        fireList[i].gameObject.SetActive(false);
                }
                // The Sound_Fire music started here is stopped later by CornMakeStep4 through
                // StopMusicByPath.
                AudioManager.Instance.PlayMusic(SoundConfig.Sound_Fire, 1.0f,true);
                ShowFire();
        }

        void ShowFire() {
                // fireList needs at least one entry, since index 0 is read on the first call. The
                // index is raised after use, so it equals 3 right after the third fire appears.
                fireList[index++].gameObject.SetActive(true);
                // After the third fire, the grill rotates back to level and the lighter leaves
                // along its entry path in reverse before being hidden; the remaining fires keep
                // coming. For example, with five fires they appear at delays 0, 0.5, 1, 1.5 and 2,
                // and the lighter leaves at 1.
                if (index == 3) {
                        _grillButton.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.7f);
                        Vector3[] paths = new Vector3[] {
                                new Vector3(123, -121, 0),
                                new Vector3(382, 33, 0),
                                new Vector3(459, 237, 0),
                                new Vector3(295, 553, 0),
                                new Vector3(1f, 689, 0),
                                new Vector3(-370, 591, 0),
                                new Vector3(-582, 362, 0),
                                new Vector3(-773, 139, 0),
                        };

                        _lighter.transform.DOLocalPath(paths, 0.8F, PathType.Linear, PathMode.Full3D, 10).OnComplete(() => {
                                _lighter.gameObject.SetActive(false);
                        });
                }
			
                // Each further fire is scheduled 0.5 after the last. Once the final one shows, the
                // voice line plays and GameFinishStep follows after a delay of 2.
                if (index < fireList.Count) {
                        SetTimeout.add(0.5f, () => {
                                ShowFire();
                        });
                } else {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_You_are_very_talented);
                        SetTimeout.add(2, () => {
                                Messenger.DispatchEvent("GameFinishStep", StepNumber);
                        });
                }
        }

        /// <summary>
        /// Handles CornMakeMoveGridiron: the grill frame slides off to x −959 while the desk
        /// returns to the origin.
        /// </summary>
        private void moveGridiron()
        {
                _gridiron.DOLocalMove(new Vector3(-959, -193), 0.8f);
                _desk.DOLocalMove(new Vector3(0, 0), 0.7f);
        }
}

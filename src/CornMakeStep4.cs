/*
 * Runs the roasting stage on a fixed timeline. Begin loads the chosen maize sprite and flies _pare
 * in. From its arrival, the fire effect starts; later the _1 image of the same maize is swapped in
 * and _pare is flipped upside down. At the end, the fire sound and effect stop, _pare is hidden,
 * and CornMakeMoveGridiron and then GameFinishStep are dispatched. Separately, Update flips _pare
 * up and down every 0.2 seconds, with a sound, while isStoop is false.
 */
using UnityEngine;
using DG.Tweening;


public class CornMakeStep4 : BaseStep
{
        [SerializeField]
        private DynamicAsset _maize;
        [SerializeField]
        private DynamicAsset _toastMaize;
        [SerializeField]
        private RectTransform _pare;
        [SerializeField]
        private GameObject _fireEffect;

        private float time;
        /// <summary>
        /// Public and starts true; within this class it is only ever set to true, which stops the
        /// flipping in Update.
        /// </summary>
        public bool isStoop = true;
        private bool foward = true;
        /// <summary>
        /// Scale with y mirrored, used to draw _pare upside down.
        /// </summary>
        private Vector3 reVerse = new Vector3(1, -1, 1);

        #region implemented abstract members of Step

        protected override void Start()
        {
                base.Start();

        }

        public override void Begin()
        {
                base.Begin();
                _maize._url = "CCATS1073/UI/corn/2-3/" + Singleton<CornMakeModel>.Instance.MaizeChoose + ".png";
                _maize.onInited.AddListener(()=>{
                       
                });
                _maize.LoadSprite();
                Vector3[] paths = new Vector3[] {
                        new Vector3(-824,280,0),
                        new Vector3(-709,435,0),
                        new Vector3(-378,330,0),
                        new Vector3(-159,174,0),
                        new Vector3(-34,-82,0),
						
                };
                _pare.transform.DOLocalPath(paths, 0.8F, PathType.Linear, PathMode.Full3D, 10).OnComplete(() => {
                      
                        showFireEffect();
                       
                        // The fire effect restarts on arrival and is scheduled again at 2.
                        // SetTimeout.remove(showFireEffect) later cancels it through the same
                        // method reference.
                        SetTimeout.add(2f, showFireEffect, false);

                        // At 7 after arrival the maize switches to its _1 image, and 7 after that
                        // (14 in all) the roasting ends.
                        SetTimeout.add(7, () => {
                                _maize._url="CCATS1073/UI/corn/2-3/"+Singleton<CornMakeModel>.Instance.MaizeChoose+"_1.png";
                                _maize.LoadSprite();
                                _pare.localScale = reVerse;
                                SetTimeout.add(7, () => {
                                        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_Fire);
                                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
                                        isStoop = true;
                                        SetTimeout.remove(showFireEffect);
                                        _fireEffect.gameObject.SetActive(false);
                                        // These two timers start together, so CornMakeMoveGridiron
                                        // (handled by CornMakeStep3's moveGridiron) goes out 1
                                        // before GameFinishStep.
                                        SetTimeout.add(1.5f, () => {
                                                _pare.gameObject.SetActive(false);
                                                // The scale is reset so _pare is upright when it is
                                                // shown again.
                                                _pare.localScale = Vector3.one;
                                                Messenger.DispatchEvent("CornMakeMoveGridiron");
                                                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good);
                                        });

                                        SetTimeout.add(2.5f, () => {
                                                Messenger.DispatchEvent("GameFinishStep",StepNumber);
                                        });
                                });
                        });
                });
        }

        private void showFireEffect()
        {
                // Switching the object off and back on before Play restarts the effect even while
                // it is still showing.
                _fireEffect.gameObject.SetActive(false);
                _fireEffect.gameObject.SetActive(true);
                _fireEffect.GetComponent<Particle2DSystem>().Play();
        }
        #endregion

        private void Update()
        {
                if (isStoop) {
                        return;
                }
                // Leftover time past 0.2 is dropped when time resets, so flips come roughly every
                // 0.2 seconds in frame-sized steps. The scale alternates one, mirrored, one and so
                // on, starting with one.
                time += Time.deltaTime;
                if (time >= 0.2f) {
                        time = 0f;
                        if (foward) {
                                _pare.localScale = Vector3.one;
                        } else {
                                _pare.localScale = reVerse;
                        }
                        foward = !foward;
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_BreadFall);
                }
        }
}

/*
 * Runs a corn-making step as a chain of DOTween animations. Begin loads the chosen maize sprite
 * and flies the plate in, then the prod, then the maize, and ends with a finger hint on the maize;
 * each tween starts in the previous one's OnComplete. Taps on the maize are counted in
 * _maizeClickNumber. The first tap moves the maize into place, and each of the next three plays a
 * rubbing shake. After the third, the maize's parent slides down, a finish effect shows and
 * GameFinishStep is dispatched with StepNumber. Init must run before Begin so the plate starts at
 * its path's first point.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class CornMakeStep2 : BaseStep
{
        [SerializeField]
        private DynamicAsset _maize;
        [SerializeField]
        private Transform _prod;
        [SerializeField]
        private Transform _plate;
        [SerializeField]
        private GameObject _finishEffect;

        /// <summary>
        /// Counts finished tap stages: 0 before the first tap, 1 to 3 while the rubs run, and 4
        /// once the third rub ends.
        /// </summary>
        private int _maizeClickNumber;
        /// <summary>
        /// True while a tap's tweens are running; any tap that arrives then only plays the click
        /// sound and returns.
        /// </summary>
        private bool _click;

        #region implemented abstract members of Step

        public override void Init()
        {
                base.Init();
                // Places the plate at the first point of the path in plateAnimation, so its flight
                // starts from where it already sits.
                _plate.transform.localPosition = new Vector3(-998f, 30f);
                _maize.GetComponent<Button>().onClick.AddListener(maizeClickHandler);
        }

        public override void Begin()
        {
                base.Begin();
                // The sprite path is built from the maize chosen in CornMakeModel; CornMakeStep4
                // loads the same image and later its _1 variant.
                _maize._url = "CCATS1073/UI/corn/2-3/" + Singleton<CornMakeModel>.Instance.MaizeChoose + ".png";
                _maize.LoadSprite();
                plateAnimation();
        }

        private void plateAnimation()
        {
                // The prod stays hidden until the plate has landed, and prodAniamtion shows it
                // again.
                _prod.gameObject.SetActive(false);
                Vector3[] paths = new Vector3[] {
                        new Vector3(-998f, 30f, 0f),
                        new Vector3(-751f, 285f, 0f),
                        new Vector3(-402f, 495f, 0f),
                        new Vector3(-185f, 218f, 0f),
                        new Vector3(-12f, -105f)
			
                };
                // CatmullRom smooths the five points into one curve over 0.8 seconds; the prod
                // tween starts only when this one completes.
                _plate.DOLocalPath(paths, 0.8f, PathType.CatmullRom, PathMode.Full3D, 10).OnComplete(() => {
                        prodAniamtion();
                });
        }

        private void prodAniamtion()
        {
                _prod.gameObject.SetActive(true);
                Vector3[] paths = new Vector3[] {
                        new Vector3(-610f, 333f, 0f),
                        new Vector3(-371f, 516f, 0f),
                        new Vector3(-72f, 400f, 0f),
                        new Vector3(-22f, 259f, 0f)

                };
                _prod.DOLocalPath(paths, 0.8F, PathType.CatmullRom, PathMode.Full3D, 10).OnComplete(() => {
                        // After its path, the prod's rotation is tweened back to zero before the
                        // maize comes in.
                        _prod.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).OnComplete(() => {
                                maizeAnimation();
                        });
                });
        }

        private void maizeAnimation()
        {
                Vector3[] paths = new Vector3[] {
                        new Vector3(795f, 35f, 0f),
                        new Vector3(638f, 161f, 0f),
                        new Vector3(551f, 272f, 0f),
                        new Vector3(372f, 371f, 0f),
                        new Vector3(218f, 260f, 0f),
                        new Vector3(120f, 103f, 0f),
                        new Vector3(-6f, -69F),
                };
                _maize.transform.DOLocalPath(paths, 0.8F, PathType.Linear, PathMode.Full3D, 10).OnComplete(() => {
                        // The finger hint marks the maize as ready for its first tap.
                        FingerView.Instance.ShowFinger(_maize.transform.position, 0f);
                });
        }

        #endregion

        private void maizeClickHandler()
        {
                if (_click) {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
                        return;
                }
                _click = true;
                // The list is filled inside the FingerView.Click callback, from the maize position
                // at that moment.
                List<Vector3> path = new List<Vector3>();
                switch (_maizeClickNumber) {
                case 0:
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
                        FingerView.Instance.Click(() => {
                                // First tap: the maize moves to (466, 262), and only when it
                                // arrives does the count become 1 and taps open again.
                                _maize.transform.DOLocalMove(new Vector3(466, 262, 0), 0.7f).OnComplete(() => {
                                        FingerView.Instance.ShowFinger(_maize.transform.position - new Vector3(2, 0), 0f);
                                        _maizeClickNumber += 1;
                                        _click = false;
                                });
                        });
                        break;
                case 1:
                case 2:
                case 3:
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Rubber);
                        FingerView.Instance.Click(() => {
                                path.Clear();
                                float x = _maize.transform.localPosition.x;
                                float y = _maize.transform.localPosition.y;
                                // The first loop adds twenty points stepping left by 3.6, from x −
                                // 1.8 to x − 70.2. The second loop jumps back to x and adds 21
                                // points stepping left by 6, down to x − 120. As a result, each
                                // rub leaves the maize 120 units left of where it began.
                                for (int i = 1; i < 41; i += 2) {
                                        Vector3 vecPath = new Vector3(x - i * 1.8f, y, 0f);	
                                        path.Add(vecPath);	
                                }
                                for (int i = 0; i < 42; i += 2) {
                                        Vector3 vecPath = new Vector3(x - i * 3f, y, 0f);	
                                        path.Add(vecPath);	
                                }
                                _maize.transform.DOLocalPath(path.ToArray(), 0.5f).OnComplete(() => {
                                        _maizeClickNumber += 1;
                                        // The count is raised before this check, so the three rubs
                                        // end with counts 2, 3 and 4. Only the third rub reaches
                                        // 4, and it goes to the finish instead of reopening taps.
                                        if (_maizeClickNumber <= 3) {
                                                _click = false;
                                                // The finger offset is 3 − (1.5 + 0.5 × count): 0.5
                                                // after the first rub (count 2) and 0 after the
                                                // second (count 3).
                                                FingerView.Instance.ShowFinger(_maize.transform.position - new Vector3(3 - (1.5f + _maizeClickNumber * 0.5f), 0), 0f);
                                        } else {
                                                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Well_done);
                                                finishDownAnimation();
                                        }
                                });
                        });
                        break;
                default:
                        break;
                }
        }

        private void finishDownAnimation()
        {
                // This moves the maize's parent, not the maize, so everything under that parent
                // goes down together to (0, −314).
                _maize.transform.parent.transform.DOLocalMove(new Vector3(0, -314), 0.8f).OnComplete(() => {
                        _click = false;
                        _finishEffect.SetActive(true);
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Bling);
                        // The finish effect stays visible for this delay of 3, and then
                        // GameFinishStep reports this step by StepNumber.
                        SetTimeout.add(3, () => {
                                _finishEffect.SetActive(false);
                                Messenger.DispatchEvent("GameFinishStep",StepNumber);
                                                
                        });
                });
        }
}

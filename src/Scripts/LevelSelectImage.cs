/*
 * Level card on the level select screen. Assigning Level sets the sprite and name, wires the play
 * button to start that level and sets animator states from progress. Pointer enter and exit toggle
 * the defuse button and highlight animators and play an optional hover sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelectImage : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	[SerializeField] private Animator _DefuseButtonAnimator;
	[SerializeField] private Animator _HighlightImageAnimator;
	[SerializeField] private AudioClip OnHoverSound;
    [SerializeField] private Text _LevelNameField;
    [SerializeField] private Button _PlayButton;
    [SerializeField] private Text _PlayButtonText;

	private AudioSource _AudioSource;
	
	private LevelInfo _Level;
	public LevelInfo Level {
		get { return _Level; }
		set {
			_Level = value;
			GetComponent<Image>().sprite = _Level.BoardSprite;
			_LevelNameField.text = _Level.SceneName;
		    _PlayButton.onClick.AddListener( delegate {
				// The delegate reads the _Level field when clicked, not the value assigned here.
				MetaGame.Instance.PlayLevel(_Level);
			});
			GetComponent<Animator>().SetBool("Visible", true);

			// 0 for levels beyond the furthest reached (play text is left as it is), 1 for the
			// furthest level, 2 for earlier levels.
			int solveState = 0;
			if (_Level.LevelIndex < MetaGame.Instance.FurthestLevelIndex) {
				solveState = 2;
                _PlayButtonText.text = "Replay";
			} else if (_Level.LevelIndex == MetaGame.Instance.FurthestLevelIndex) {
				solveState = 1;
                _PlayButtonText.text = "Defuse";
			}
			
			GetComponent<Animator>().SetInteger("SolveState", solveState);
		}
	}
	
	void Start () {
		_AudioSource = GetComponent<AudioSource>();
	}
	
	void Update () {
	}
	
	public void OnPointerEnter(PointerEventData ped) {
		if (OnHoverSound != null) _AudioSource.PlayOneShot(OnHoverSound);
		_DefuseButtonAnimator.SetBool("Visible", true);
		_HighlightImageAnimator.SetBool("Visible", true);
	}
	
	public void OnPointerExit(PointerEventData ped) {
		_DefuseButtonAnimator.SetBool("Visible", false);
		_HighlightImageAnimator.SetBool("Visible", false);
	}
}

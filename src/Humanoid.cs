/*
 * Describes one on-screen figure by type, pattern and hat flag, and turns them into the sprite key
 * handed to its HumanoidAnimator; every property setter rebuilds the key at once. It can also play
 * a named one-off animation that clears itself after a given time.
 */
using UnityEngine;
using System.Collections;

public class Humanoid : MonoBehaviour {
    private int Seed;

    [SerializeField]
    private Types _type;

    [SerializeField]
    private int _pattern;

    [SerializeField]
    private bool _hasHat;

    public HumanoidAnimator Animator;

    public enum Types {
        Player,
        Citizen,
        Rat,
        Policeman
    }

    public Types Type {
        get {
            return _type;
        }
        set {
            _type = value;
            UpdateSpriteID();
        }
    }

    public int Pattern {
        get {
            return _pattern;
        }
        set { 
            _pattern = value;
            UpdateSpriteID();
        }
    }

    public bool HasHat {
        get {
            return _hasHat;
        }
        set {
            _hasHat = value;
            UpdateSpriteID();
        }
    }

    /// <summary>
    /// Builds the key from the current state; for example a hatless citizen with Seed 3 and pattern
    /// 2 gives citizen-hatless-3_p2. Rat sets nothing, and nothing happens without an Animator.
    /// </summary>
    private void UpdateSpriteID() {
        if (Animator) {
            switch (Type) {
                case Types.Citizen:
                    this.Animator.SpriteID = "citizen-" + (HasHat ? string.Empty : "hatless-") + Seed.ToString() +  "_p" + Pattern.ToString();
                    break;
                case Types.Player:
                    this.Animator.SpriteID = "player_p" + Pattern.ToString();
                    break;
                case Types.Policeman:
                    this.Animator.SpriteID = "policeman";
                    break;
            }
        }
    }
    
    private bool isAwake;

    private void Awake () {
        // The int overload of Random.Range excludes its upper bound, so Seed is 1 to 6.
        Seed = Random.Range(1, 7);
        isAwake = true;
    }

    private void OnValidate() {
        // The setters are replayed only once Awake has set Seed; Start calls this to apply the
        // serialized values.
        if (isAwake) {
            HasHat = _hasHat;
            Type = _type;
            Pattern = _pattern;
        }
    }

    private void Start() {
        OnValidate();
    }

    public void PlayAnimation(string animationName, float duration) {
        Animator.SelectedAnimation = animationName;
        Animator.SelectedAnimationSpeed = 1f / duration;
        StartCoroutine(StopAnimation(animationName, duration));
    }

    IEnumerator StopAnimation(string animationName, float waitFor) {
        yield return new WaitForSeconds(waitFor);
        // Clears only if the same animation is still selected, so one started meanwhile keeps
        // playing.
        if (Animator.SelectedAnimation == animationName) {
            Animator.SelectedAnimation = null;
        }
    }
}

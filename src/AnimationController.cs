/*
 * Wraps the Animator on the same object so callers can replay a configured state from its start,
 * jump to any state, or alternate between two states. Start caches the Animator, so every other
 * method depends on Start having run first.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    public string stateName;
    public System.Action onAnimationComplete = () => { };

    Animator animator;
    bool isStoped = false;

    public bool IsAnimtionStoped
    {
        get { return isStoped; }
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        isStoped = false;
    }

    /// <summary>
    /// Freezes the Animator by disabling it, marks the controller stopped, then fires
    /// onAnimationComplete.
    /// </summary>
    void StopAnimation()
    {
        animator.enabled = false;
        isStoped = true;

        if (onAnimationComplete != null)
        {
            onAnimationComplete();
        }
    }

    public void PlayAnimation()
    {
        animator.speed = 1.0f;

        // A disabled Animator that was never stopped just resumes where it paused. Any other case
        // replays stateName from time 0. isStoped is only cleared in Start, so after one stop
        // every later call restarts from the beginning.
        if (!animator.enabled && !isStoped)
        {
            animator.enabled = true;
        }
        else
        {
            animator.enabled = true;
            animator.Play(stateName, -1, 0.0f);
        }
    }

    public void SwitchState(string stateName)
    {
        animator.Play(stateName);
    }

    public void ToggleAnimation(string firstAnimation, string secondAnimation)
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(firstAnimation))
        {
            animator.Play(secondAnimation);
        }
        else
        {
            animator.Play(firstAnimation);
        }
    }
}

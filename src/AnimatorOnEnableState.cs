/*
 * Remembers an animator state name and plays it each time the object is enabled; after Reset,
 * enabling leaves the animator untouched.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorOnEnableState : MonoBehaviour
{
    private Animator animator;

    private string stateName;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        if (stateName != null)
        {
            animator.Play(stateName);
        }
    }

    public void Save(string state)
    {
        stateName = state;
    }

    public void Reset()
    {
        stateName = null;
    }

}

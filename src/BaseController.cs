/*
 * Base component whose Init, Process and Release hooks do nothing unless overridden.
 */
using UnityEngine;

public class BaseController : MonoBehaviour {

    public GameObject self;

    public virtual void Init(){}
    public virtual void Process(){}
    public virtual void Release(){}
}

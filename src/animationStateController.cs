/*
 * Drives a Unity legacy Animation component. setState cross-fades to a clip, adding the clip first
 * when the component has no state of that name, and Update holds the current state's weight at 1
 * each frame. Nested records fade additive layers out: each one scales its state's weight from its
 * starting value toward zero as its life drains in real time. Update advances every record and
 * then CleanUp drops those whose life has gone below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class animationStateController : MonoBehaviour {

    public Animation target;
   
    AnimationState currentState;
    
    /// <summary>
    /// One fading additive layer. The constructor switches the state to additive blending and keeps
    /// its weight as the top of a linear fade.
    /// </summary>
    public class animStateStack
    {
        AnimationState animState;
        float life = 1;
        float initLife = 1;
        float speed;
        animationStateController aowner;
        float sTime = 0;
        
        float sWieght = 1;
        public animStateStack(AnimationState AnimState, float Life,float Speed,animationStateController Aowner)
        {
            animState = AnimState;
            initLife = Life;   
            life = Life;
            speed = Speed;
            aowner = Aowner;

            // realtimeSinceStartup is used so the fade does not depend on Time.timeScale.
            sTime = Time.realtimeSinceStartup;
            animState.enabled = true;

            animState.blendMode = AnimationBlendMode.Additive ;
            sWieght = animState.weight;// save the initial weight

        }
        public void update()
        {
            // Real seconds since the previous call, scaled by speed, so a Life of 2 at Speed 1
            // lasts about two real seconds.
            float dTime = (Time.realtimeSinceStartup - sTime) * speed;
            sTime = Time.realtimeSinceStartup;
            life -= dTime;
            // Below zero the state is disabled and its weight is left at its last value; isDied
            // then reports true and CleanUp removes the record.
            if (life < 0)
            {
                animState.enabled = false;
               
                return;
            }
            // Linear fade, for example a starting weight of 0.8 with initLife 2 and life 0.5 gives
            // 0.8 * 0.5 / 2 = 0.2.
            animState.weight = sWieght * life / initLife;

        }
        public bool isDied()
        {
            return life < 0;
        }
        public void Draw()
        {
            GUILayout.Label("animation name = " + animState.name + " animation weight = " + animState.weight.ToString("0.0") + 
                " life = " + life.ToString("0.0"));
        }
    }
    public float life = 1;
    public float speed = 1;
    List<animStateStack> animStack = new List<animStateStack>();
	// Use this for initialization
	void Start () {

       
	}

    

    private bool isPlaying(string animName)
    {
        if(target.IsPlaying(animName))
        {
            // A clip counts as finished once its time reaches its length under WrapMode.Default,
            // even while IsPlaying still reports true.
            if(target[animName].time >= target[animName].length
                &&  target[animName].wrapMode == WrapMode.Default)
            {
                return false;
            }
            return true;
        }
        return false;
    }
	
    public string setState(AnimationClip AnimClip,float Speed = 1)
    {
       
        AnimationState animState = target[AnimClip.name];
        // When no state has the clip's name, the clip is added under that name so the indexer
        // finds it from then on.
        if (animState == null)
        {
            target.AddClip(AnimClip, AnimClip.name);
            animState = target[AnimClip.name];
            Debug.Log(AnimClip.name + "    not found");
            
        }
        // The cross-fade starts only on a change of state or when the same clip has finished, so
        // calling this every frame does not restart the fade.
        if (currentState != animState)
        {
            currentState = animState;
            target.CrossFade(AnimClip.name);
        }
        else if(!isPlaying(AnimClip.name))
        {
            target.CrossFade(AnimClip.name);
        }
 
        return AnimClip.name;



    }
    void CleanUp()
    {
        for (int i = 0; i < animStack.Count; i++)
        {
            if (animStack[i].isDied())
            {
                animStack.RemoveAt(i);
                // Stepping i back after RemoveAt makes the loop check the record that shifted into
                // the freed slot.
                i--;
            }
            
        }
    }
    void Update()
    {
        if (currentState)
        {
            currentState.weight = 1;
        }
        foreach (animStateStack a in animStack)
        {
            a.update();
        }
        
        
        CleanUp();
    }

    void OnGUI()
    {
    }

}

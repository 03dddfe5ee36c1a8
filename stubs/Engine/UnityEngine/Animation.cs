// Stands in for Unity's animation system, which plays nothing: Animator keeps its parameters, calls its clip's events and runs the
// StateMachineBehaviours of the states that the host gives its triggers; curves evaluate linearly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return stateName == name; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<(float time, string functionName)> events = new List<(float, string)>();
        string state = "";
        float clipTime = -1f;
        List<AnimatorState> states = new List<AnimatorState>();
        AnimatorState running;
        float stateTime;

        // A state of the controller, as a scene's controller holds it: the trigger that enters it, its length in seconds, its behaviours.
        class AnimatorState
        {
            internal string trigger;
            internal float length;
            internal StateMachineBehaviour[] behaviours;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void Play(string stateName) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { stateName = state, normalizedTime = running == null ? 1f : stateTime / running.length }; }

        // An event of the clip that it plays from when its object is shown: a method by name, as a scene's clip holds it.
        public void AddEvent(float time, string functionName) { events.Add((time, functionName)); }

        // A state that its trigger enters from any state; once its length has passed the default state, which runs nothing, follows.
        public void AddState(string trigger, float length, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new AnimatorState { trigger = trigger, length = length, behaviours = behaviours });
        }

        // The frame loop plays the clip: each event that its time reaches calls that method on the GameObject's scripts.
        // Then the state machine: a trigger set takes its state (the running one is left), the running state updates, and ends when its time has passed.
        internal void Advance(float deltaTime)
        {
            if (!isActiveAndEnabled) { clipTime = -1f; running = null; return; }
            float from = clipTime;
            clipTime = Mathf.Max(clipTime, 0f) + deltaTime * speed;
            foreach (var e in events)
                if (e.time > from && e.time <= clipTime)
                    foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) Lifecycle.Call(script, e.functionName);

            AnimatorState next = states.Find(s => parameters.ContainsKey(s.trigger));
            if (next != null)
            {
                parameters.Remove(next.trigger);
                if (running != null) Run(running, (b, info) => b.OnStateExit(this, info, 0));
                running = next;
                stateTime = 0f;
                Run(running, (b, info) => b.OnStateEnter(this, info, 0));
            }
            else if (running != null)
            {
                stateTime += deltaTime * speed;
                AnimatorState current = running;
                Run(current, (b, info) => b.OnStateUpdate(this, info, 0));
                if (stateTime >= current.length)
                {
                    running = null;
                    Run(current, (b, info) => b.OnStateExit(this, info, 0));
                }
            }
        }

        void Run(AnimatorState s, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            var info = new AnimatorStateInfo { stateName = s.trigger, normalizedTime = stateTime / s.length };
            foreach (StateMachineBehaviour b in s.behaviours) Lifecycle.Guard(() => call(b, info));
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}

/*
 * Flies resource particles from a world or canvas point to a HUD bar and raises the bar as each
 * one arrives. Launch maps the origin into this canvas, sizes the burst and starts DelayedLaunch,
 * which emits one particle every 0.1 seconds and adds the effect to the active list. Update steers
 * each live particle toward its destination, kills it on arrival and credits one step to the bar.
 * An emptied effect is removed, and when no effect of its type remains, the bar is set to the
 * stored total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ResourcesParticlesFeedback : MonoBehaviour {

    [Serializable]
    public class ResourceParticlePair {
        public ResourceTypes type;
        public ParticleSystem particles;
        public FENLAREXResourcesBar bar;
        public float referenceValue;
    }

    /// <summary>
    /// One burst in flight. The constructor increments the static counter for its type, and Update
    /// decrements it when the burst empties.
    /// </summary>
    protected class ActiveEffect {

        public ResourceTypes type;
        public ParticleSystem particles;
        public Vector3 origin;
        public Vector3 destination;
        public RectTransform target;
        public int particlesCount;
        public ParticleSystem.Particle[] particleArray;

        public float resourcesStep;
        public float maxSqrDistanceToTarget;


        public ActiveEffect(ResourceTypes _type, ParticleSystem _particles, Vector3 _origin, RectTransform _target, int _particlesCount, int _resourcesQuantity, Transform _parent, Transform _hudCanvas) {
            RESOURCES_COUNTER_DICT[_type.ToString()]++;
            type = _type;
            target = _target;
            particles = PoolManager.Get<ParticleSystem>(_particles.gameObject, _origin, Quaternion.identity);
            particles.transform.SetParent(_parent);
            particlesCount = _particlesCount;
            particleArray = new ParticleSystem.Particle[30];
            origin = _origin;
            // The target's world position is mapped into the HUD canvas's local space and then out
            // through the particle parent, so the destination lies in the particles' space.
            Vector3 test = _hudCanvas.InverseTransformPoint(target.position);
            destination = _parent.TransformPoint(test);
            // This starting squared distance is the divisor that Update uses to sample the speed
            // curve.
            maxSqrDistanceToTarget = (destination - origin).sqrMagnitude;
            // Resources credited per arriving particle. For example, 100 resources over 8
            // particles gives 12.5, which becomes 12 when added to the bar.
            resourcesStep = (float)_resourcesQuantity / (float)particlesCount;
        }


        public void Emit(MonoBehaviour _behaviour) {
            _behaviour.StartCoroutine(DelayedEmit());
        }

        private IEnumerator DelayedEmit() {
            for (int i = 0; i < particlesCount; i++) {
                Vector3 offset = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(0.2f, 0.8f);
                // Once the system is gone, the remaining iterations finish without waiting.
                if (!particles) continue;
                particles.transform.position = origin + new Vector3(offset.x, offset.y, 0);
                particles.transform.GetComponent<Renderer>().sortingOrder = 20;
                particles.Emit(1);
                yield return new WaitForSeconds(.1f);
            }
        }

    }


    public RectTransform particlesLayer;
    public AnimationCurve speedCurve;

    public ResourceParticlePair[] particlesCollection;
    private Canvas canvas;

    public float speed = 10;
    private List<ActiveEffect> activeEffects = new List<ActiveEffect>();

    /// <summary>
    /// Keyed by each ResourceTypes name and rebuilt with zeros in Awake.
    /// </summary>
    static Dictionary<string, int> RESOURCES_COUNTER_DICT = new Dictionary<string, int>();

    #region Unity Methods

    void Awake() {
        canvas = GetComponent<Canvas>();

        RESOURCES_COUNTER_DICT.Clear();
        string[] names = Enum.GetNames(typeof(ResourceTypes));

        for (int i = 0; i < names.Length; i++) {
            RESOURCES_COUNTER_DICT.Add(names[i], 0);

        }

        foreach (ResourceParticlePair pair in particlesCollection) {
            // Registers each prefab with the pool so that ActiveEffect can take instances from it.
            PoolManager.Instance.Register(pair.particles.gameObject);
        }

    }

    void Update() {

        for (int k = 0; k < activeEffects.Count; k++) {

            ActiveEffect effect = activeEffects[k];

            ParticleSystem.Particle[] particles = effect.particleArray;
            int nParticles = effect.particles.GetParticles(particles);

            for (int i = 0; i < nParticles; i++) {
                float dist = (particles[i].position - effect.destination).sqrMagnitude;

                // Uses the ratio of squared distances, which is 1 at the start and 0 at the
                // target. A particle halfway along gives 0.25, so the curve is read at 0.75.
                float durationLerp = dist / effect.maxSqrDistanceToTarget;
                float speedT = speedCurve.Evaluate(1 - durationLerp);
                particles[i].position = Vector3.MoveTowards(particles[i].position, effect.destination, Time.deltaTime * speed * speedT);

                // A squared distance under 0.1, about 0.32 units, marks the particle dead through
                // a negative lifetime and credits one step.
                if (dist < .1f) {
                    particles[i].remainingLifetime = -1f;
                    ParticleReachTarget(particles[i], effect);
                }
            }
            // Writes the moved positions and the changed lifetimes back into the system.
            effect.particles.SetParticles(particles, nParticles);

            // When the last effect of a type ends, the bar is set from the stored amount,
            // replacing the truncated step sums.
            if (nParticles == 0) {
                RESOURCES_COUNTER_DICT[effect.type.ToString()]--;
                if (RESOURCES_COUNTER_DICT[effect.type.ToString()] == 0) {
                    CorrectProgressBar(effect);
                }
                DestroyEffect(k);
            }
        }
    }

    #endregion

    #region Public Methods

    public void Launch(ResourceTypes _resource, Vector3 _originalPosition, Transform _target, int _resourcesQuantity, bool isCanvas = false) {

        Camera mainCamera = Camera.main;
        // Falls back to a tag search when Camera.main is null. With no camera at all, the bar
        // jumps straight to the current amount and no particles fly.
        if (mainCamera == null) {
            GameObject cameraObject = GameObject.FindWithTag("MainCamera");
            if (cameraObject != null) {
                mainCamera = cameraObject.GetComponent<Camera>();
            }
        }
        if (mainCamera == null) {
            ResourceParticlePair resourceData = GetResourceData(_resource);
            int resourceValue = 0;
            if (_resource == ResourceTypes.XP) {
                resourceValue = CityManager.Instance.GetCityTotalXP();
            } else {
                resourceValue = FENLAREXResourcesManager.Instance.GetResource(_resource);
            } 
            resourceData.bar.ManualUpdate(resourceValue, false);
            return;
        }

        Vector3 initialPos;
        Vector3 scrpos = Vector3.zero;
        Vector3 _screenPos;
        if (!isCanvas) {
            // World origins go through the render camera to screen space and then onto this
            // canvas's plane; canvas origins are used as given.
            initialPos = ScreenResolutionChanger.RtCamera.WorldToScreenPoint(_originalPosition);
            scrpos = new Vector2(initialPos.x, initialPos.y);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, scrpos, canvas.worldCamera, out _screenPos);
        } else {
            _screenPos = _originalPosition;
        }

        int particlesQuantity = GetParticlesQuantity(_resource, _resourcesQuantity);
        ActiveEffect newEffect = new ActiveEffect(_resource, GetResourceData(_resource).particles, _screenPos, _target.GetComponent<RectTransform>(), particlesQuantity, _resourcesQuantity, particlesLayer, transform);
        StartCoroutine(DelayedLaunch(newEffect));
    }

    private IEnumerator DelayedLaunch(ActiveEffect newEffect) {
        newEffect.Emit(this);
        // The first particle is already emitted when StartCoroutine returns; the effect joins the
        // Update loop only at the end of the frame.
        yield return new WaitForEndOfFrame();
        activeEffects.Add(newEffect); 
    }

    #endregion

    #region Private Methods

    private void ParticleReachTarget(ParticleSystem.Particle _particle, ActiveEffect _effect) {
        ResourceParticlePair resourceData = GetResourceData(_effect.type);
        if (resourceData.bar != null) {
            int quantity = resourceData.bar.currentQuantity;
            // The step is truncated for each particle; CorrectProgressBar later sets the exact
            // total.
            quantity += (int)_effect.resourcesStep;
            resourceData.bar.ManualUpdate(quantity, false);
        }
    }

    /// <summary>
    /// XP comes from the city total, and every other type comes from the resources manager.
    /// </summary>
    private void CorrectProgressBar(ActiveEffect _effect) {
        if (_effect.type != ResourceTypes.XP) {
            int currentResource = FENLAREXResourcesManager.Instance.GetResource(_effect.type);
            ResourceParticlePair resourceData = GetResourceData(_effect.type);
            resourceData.bar.ManualUpdate(currentResource);
        } else {
            ResourceParticlePair resourceData = GetResourceData(_effect.type);
            resourceData.bar.ManualUpdate(CityManager.Instance.GetCityTotalXP());
        }
    }

    private void DestroyEffect(int _index) {
        // The pooled instance is deactivated, not destroyed.
        activeEffects[_index].particles.gameObject.SetActive(false);
        activeEffects[_index].particles = null;
        activeEffects.RemoveAt(_index);
    }

    private int GetParticlesQuantity(ResourceTypes _resource, int _resourceQuantity) {
        int particlesQuantity = 5;
        foreach (ResourceParticlePair pair in particlesCollection) {
            if (pair.type == _resource) {
                // For example, a reference of 50 and an amount of 250 gives a ratio of 5,
                // InverseLerp 0.5, and Lerp(3, 25) 14. Ten times the reference or more gives 25; a
                // type without an entry gets 5.
                float interpTim = Mathf.InverseLerp(0, 10, _resourceQuantity / pair.referenceValue);
                particlesQuantity = Mathf.FloorToInt(Mathf.Lerp(3, 25, interpTim));
                break;
            }
        }
        return particlesQuantity;
    }

    /// <summary>
    /// Returns the first entry for the type, or null if there is none.
    /// </summary>
    public ResourceParticlePair GetResourceData(ResourceTypes _type) {
        ResourceParticlePair found = null;
        foreach (ResourceParticlePair pair in particlesCollection) {
            if (pair.type == _type) {
                found = pair;
                break;
            }
        }
        return found;
    }

    #endregion


}

// Small working replacement for the effects library: plays an effect prefab as a child or at a
// position, nothing when its kind is switched off; a played effect destroys itself when done.
using System;
using System.Collections;
using System.Collections.Generic;
using Effects.Player;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Effects
{
    public enum EffectType
    {
        Particle,
        Audio,
        Music
    }

    public class EffectManager
    {
        private readonly HashSet<EffectType> m_switchedOff = new HashSet<EffectType>();

        public static EffectManager Instance { get; private set; }

        public static void InitInstance()
        {
            if (Instance == null)
            {
                Instance = new EffectManager();
            }
        }

        public static void FreeInstance()
        {
            Instance = null;
        }

        public void SetEffectsState(EffectType type, bool isOn)
        {
            if (isOn)
            {
                m_switchedOff.Remove(type);
            }
            else
            {
                m_switchedOff.Add(type);
            }
        }

        public bool IsOn(EffectType type)
        {
            return !m_switchedOff.Contains(type);
        }
    }
}

namespace Effects.Configs
{
    [Serializable]
    public class EffectConfig
    {
        [SerializeField] private GameObject m_prefab;
        [SerializeField] private EffectType m_type;
        [SerializeField] private Transform m_configParent;

        public Transform ConfigParent
        {
            get { return m_configParent; }
            set { m_configParent = value; }
        }

        public EffectPlayer PlayEffect()
        {
            return Play(true);
        }

        public EffectPlayer PlayEffectInPos()
        {
            return Play(false);
        }

        private EffectPlayer Play(bool asChild)
        {
            if (m_prefab == null || EffectManager.Instance != null && !EffectManager.Instance.IsOn(m_type))
            {
                return null;
            }
            if (m_type != EffectType.Particle)
            {
                Debug.Log("[sound] " + m_prefab.name);
            }
            var effect = asChild && m_configParent != null
                ? Object.Instantiate(m_prefab, m_configParent)
                : Object.Instantiate(m_prefab, m_configParent != null ? m_configParent.position : Vector3.zero, Quaternion.identity);
            return effect.GetComponent<EffectPlayer>();
        }
    }

    public class EffectConfigComponent : MonoBehaviour
    {
        [SerializeField] private EffectConfig m_effectConfig = new EffectConfig();
        private EffectPlayer m_player;

        public void PlayInParent()
        {
            m_effectConfig.ConfigParent = transform;
            m_player = m_effectConfig.PlayEffect();
        }

        public void FadeEffect()
        {
            StopEffect();
        }

        public void StopEffect()
        {
            if (m_player != null)
            {
                Destroy(m_player.gameObject);
            }
        }
    }
}

namespace Effects.Player
{
    public class EffectPlayer : MonoBehaviour
    {
        [SerializeField] private float m_duration = 1f;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(m_duration);
            Destroy(gameObject);
        }
    }
}

namespace Effects.Player.Particle
{
    public class ParticlePlayerChilds : EffectPlayer
    {
        public ParticleSystem[] Particles => GetComponentsInChildren<ParticleSystem>(true);

        public ParticleSystemRenderer[] ParticleSystemRenderers => GetComponentsInChildren<ParticleSystemRenderer>(true);
    }
}

namespace Effects.Player.Utils
{
    public class EffectPlayerUtil : MonoBehaviour
    {
        [SerializeField] private List<Effects.Configs.EffectConfig> m_effectConfigs = new List<Effects.Configs.EffectConfig>();

        public EffectPlayer PlayEffectInPos(int index)
        {
            m_effectConfigs[index].ConfigParent = transform;
            return m_effectConfigs[index].PlayEffectInPos();
        }
    }
}

/*
 * Lets inspector values differ per platform. PlatformFloat and PlatformInt hold a default plus
 * optional overrides, each starting at a sentinel that means unset. Value returns the most
 * specific set value for the running platform. PlatformRigidBodyProperties reads three
 * PlatformFloat values at Awake to set the Rigidbody's mass, drag and angular drag. It then
 * removes itself, so later edits to its fields have no effect.
 */
using UnityEngine;

[System.Serializable]
public class PlatformFloat
{
    /// <summary>
    /// Positive infinity marks an unset field, so infinity itself can't be used as an override.
    /// </summary>
    private const float INTERNAL_DEFAULT = float.PositiveInfinity;
    [SerializeField]
    public float m_default = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_ios = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_iphone = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_iphone_pro = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_ipad = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_ipad_pro = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_android = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_google = INTERNAL_DEFAULT;

    [SerializeField]
    public float m_amazon = INTERNAL_DEFAULT;

    public float Value
    {
        get
        {
            // Used whenever no matching override is set; if m_default is also unset, the result is
            // positive infinity.
            float value = m_default;
            switch (Platforms.platform)
            {
            case Platform.IphoneFree:
            {
                // iPhone order: pro override when isPro, then iPhone, then iOS, then default.
                // Example: m_default 1, m_ios 2, m_iphone and m_iphone_pro unset on a pro build
                // gives 2.
                if (Platforms.isPro && m_iphone_pro != INTERNAL_DEFAULT)
                {
                    value = m_iphone_pro;
                }
                else if (m_iphone != INTERNAL_DEFAULT)
                {
                    value = m_iphone;
                }
                else if (m_ios != INTERNAL_DEFAULT)
                {
                    value = m_ios;
                }
            }
            break;
            case Platform.IpadFree:
            {
                // iPad follows the same order and shares m_ios with iPhone.
                if (Platforms.isPro && m_ipad_pro != INTERNAL_DEFAULT)
                {
                    value = m_ipad_pro;
                }
                else if (m_ipad != INTERNAL_DEFAULT)
                {
                    value = m_ipad;
                }
                else if (m_ios != INTERNAL_DEFAULT)
                {
                    value = m_ios;
                }
            }
            break;
            case Platform.Android:
            {
                // Android order: Amazon override on Amazon builds, the Google override on other
                // builds, then Android, then default.
                if (Platforms.isAmazon && m_amazon != INTERNAL_DEFAULT)
                {
                    value = m_amazon;
                }
                else if (!Platforms.isAmazon && m_google != INTERNAL_DEFAULT)
                {
                    value = m_google;
                }
                else if (m_android != INTERNAL_DEFAULT)
                {
                    value = m_android;
                }
            }
            break;
            // Other platforms always get m_default.
            default:
            break;
            }
            return value;
        }
    }
}
[System.Serializable]
public class PlatformInt
{
    /// <summary>
    /// int.MaxValue marks unset; the lookup matches PlatformFloat field for field.
    /// </summary>
    private const int INTERNAL_DEFAULT = int.MaxValue;
    [SerializeField]
    public int m_default = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_ios = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_iphone = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_iphone_pro = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_ipad = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_ipad_pro = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_android = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_google = INTERNAL_DEFAULT;

    [SerializeField]
    public int m_amazon = INTERNAL_DEFAULT;

    public int Value
    {
        get
        {
            int value = m_default;
            switch (Platforms.platform)
            {
            case Platform.IphoneFree:
            {
                if (Platforms.isPro && m_iphone_pro != INTERNAL_DEFAULT)
                {
                    value = m_iphone_pro;
                }
                else if (m_iphone != INTERNAL_DEFAULT)
                {
                    value = m_iphone;
                }
                else if (m_ios != INTERNAL_DEFAULT)
                {
                    value = m_ios;
                }
            }
            break;
            case Platform.IpadFree:
            {
                if (Platforms.isPro && m_ipad_pro != INTERNAL_DEFAULT)
                {
                    value = m_ipad_pro;
                }
                else if (m_ipad != INTERNAL_DEFAULT)
                {
                    value = m_ipad;
                }
                else if (m_ios != INTERNAL_DEFAULT)
                {
                    value = m_ios;
                }
            }
            break;
            case Platform.Android:
            {
                // Example: an Amazon build with m_amazon unset, m_google 5 and m_android 3 gives
                // 3, since m_google is skipped there.
                if (Platforms.isAmazon && m_amazon != INTERNAL_DEFAULT)
                {
                    value = m_amazon;
                }
                else if (!Platforms.isAmazon && m_google != INTERNAL_DEFAULT)
                {
                    value = m_google;
                }
                else if (m_android != INTERNAL_DEFAULT)
                {
                    value = m_android;
                }
            }
            break;
            default:
            break;
            }
            return value;
        }
    }
}

/// <summary>
/// Guarantees the Rigidbody that Awake writes to.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlatformRigidBodyProperties : MonoBehaviour
{
    [SerializeField]
    PlatformFloat m_platform_mass;
    [SerializeField]
    PlatformFloat m_platform_drag;
    [SerializeField]
    PlatformFloat m_platform_angular_drag;

    private void Awake()
    {
        rigidbody.mass = m_platform_mass.Value;
        rigidbody.drag = m_platform_drag.Value;
        rigidbody.angularDrag = m_platform_angular_drag.Value;
        // Removes only this component; the Rigidbody keeps the values just set.
        Destroy(this);
    }
}

// Stand-in for Unity (Cinemachine package): virtual cameras with priorities; the brain reports the live one. Nothing is rendered.
using System;
using UnityEngine;

namespace Cinemachine;

public interface ICinemachineCamera
{
    string Name { get; }
    Transform LookAt { get; set; }
    GameObject VirtualCameraGameObject { get; }
}

public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
{
    static int clock;
    internal int stamp;   // when it last became active
    public int m_Priority = 10;
    public string Name => name;
    public int Priority { get => m_Priority; set => m_Priority = value; }
    public abstract Transform LookAt { get; set; }
    public abstract Transform Follow { get; set; }
    public GameObject VirtualCameraGameObject => this == null ? null : gameObject;
    internal override void Activated() => stamp = ++clock;
}

// Its pipeline components (CinemachineTransposer, ...) are components on the same GameObject.
public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
{
    public Transform m_LookAt, m_Follow;
    public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
    public override Transform Follow { get => m_Follow; set => m_Follow = value; }
    public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    public T AddCinemachineComponent<T>() where T : CinemachineComponentBase => gameObject.AddComponent<T>();
}

public abstract class CinemachineComponentBase : MonoBehaviour
{
    public CinemachineVirtualCameraBase VirtualCamera => GetComponent<CinemachineVirtualCameraBase>();
}

public class CinemachineTransposer : CinemachineComponentBase
{
    public Vector3 m_FollowOffset = new Vector3(0, 0, -10);

    // Each frame after Update: the camera at its Follow target plus m_FollowOffset (world space).
    internal static void FollowAll()
    {
        foreach (var b in Engine.behaviours)
            if (b is CinemachineTransposer t && !t.destroyed && t.isActiveAndEnabled && t.gameObject.InLoadedScene
                && t.VirtualCamera is { } v && v.Follow != null)
                t.transform.position = v.Follow.position + t.m_FollowOffset;
    }
}

[Serializable]
public struct AxisState
{
    public string m_InputAxisName;
}

public class CinemachineOrbitalTransposer : CinemachineTransposer
{
    public AxisState m_XAxis = new AxisState { m_InputAxisName = "Mouse X" };
}

// ActiveVirtualCamera: the enabled, active vcam of the loaded scenes with the highest Priority; ties go to the latest activated.
public class CinemachineBrain : MonoBehaviour
{
    public ICinemachineCamera ActiveVirtualCamera
    {
        get
        {
            CinemachineVirtualCameraBase best = null;
            foreach (var b in Engine.behaviours)
                if (b is CinemachineVirtualCameraBase v && !v.destroyed && v.isActiveAndEnabled && v.gameObject.InLoadedScene
                    && (best is null || v.m_Priority > best.m_Priority || v.m_Priority == best.m_Priority && v.stamp > best.stamp))
                    best = v;
            return best;
        }
    }
}

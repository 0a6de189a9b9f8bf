// Stand-in for outside camera and palette packages: Cinemachine, the 2D pixel-perfect camera (UnityEngine.U2D) and
// ActionCode.ColorPalettes. Nothing moves or renders; settings are kept so a host can read them back.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour { }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse() => ImpulseCount++;

        // Host-side readback: how many impulses were generated.
        public int ImpulseCount { get; private set; }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour { }

    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };
        [SerializeField] private Transform m_Follow;
        public Transform Follow { get => m_Follow; set => m_Follow = value; }
    }
}

namespace UnityEngine.U2D
{
    public class PixelPerfectCamera : MonoBehaviour
    {
        [SerializeField] private int m_RefResolutionX = 320;
        [SerializeField] private int m_RefResolutionY = 180;
        public int refResolutionX { get => m_RefResolutionX; set => m_RefResolutionX = value; }
        public int refResolutionY { get => m_RefResolutionY; set => m_RefResolutionY = value; }
    }
}

namespace ActionCode.ColorPalettes
{
    public class ColorPalette : ScriptableObject { }

    public class ColorPaletteSwapper : MonoBehaviour
    {
        public ColorPalette defaultPalette;
        public SpriteRenderer _spriteRenderer;

        public void InitializeValues() => CurrentPalette = defaultPalette;
        public void SwitchPalette(ColorPalette palette) => CurrentPalette = palette;

        // Host-side readback: the palette last applied.
        public ColorPalette CurrentPalette { get; private set; }
    }
}

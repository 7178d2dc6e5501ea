/*
 * Exposes the camera, effect and config systems as static fields reachable anywhere.
 */
using UnityEngine;

namespace Robot
{
    public class GameModule
    {
        public static CameraSystem cameraSystem;
        public static EffectSystem effectSystem;
        public static ConfigManager configManager;
    }
}

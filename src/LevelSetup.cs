/*
 * Builds the player for a level. It spawns the controller at the tagged spawn marker and the
 * camera at the controller's camera target, then wires the two to each other and to the pickup,
 * interaction and swap components. It also instantiates the swap system and records the created
 * objects in LevelLoadedArgs. The order matters: the swap input is set up before the hand, beam,
 * VFX and crosshair components that subscribe to its events.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelSetup : MonoBehaviour
    {
        [SerializeField] private ScriptableTag playerSpawnPositionTag;
        [SerializeField] private FirstPersonController playerPrefab;
        [SerializeField] private FirstPersonCamera cameraPrefab;
        [SerializeField] private GameObject swapSystemPrefab;

        public void Setup(LevelLoadedArgs args)
        {
            Transform playerSpawnPosition = FindSpawnPositionMarker();

            FirstPersonController playerController = Instantiate(playerPrefab, playerSpawnPosition.position, playerSpawnPosition.rotation);
            args.PlayerObject = playerController.gameObject;
            args.PlayerController = playerController;

            FirstPersonCamera camera = Instantiate(cameraPrefab, playerController.CameraTarget.position, playerSpawnPosition.rotation);
            args.PlayerCamera = camera;

            // The camera is initialized before the controller and takes its yaw from the camera
            // target, whose rotation comes from the spawned player.
            camera.Initialize(playerController.CameraTarget);
            playerController.Initialize(camera);

            PortableObjectPicker picker = playerController.GetComponent<PortableObjectPicker>();
            picker.Initialize(camera);

            playerController.GetComponent<PlayerInteractionController>().Initialize(camera);

            GameObject swapSystem = Instantiate(swapSystemPrefab);
            SwapInput swapInput = playerController.GetComponentInChildren<SwapInput>();
            InitializeSwapSystem(swapSystem, swapInput, camera);

            SelectionMediator selectionMediator = swapSystem.GetComponentInChildren<SelectionMediator>();
            args.SelectionMediator = selectionMediator;
            args.PlayerSwapRules = swapSystem.GetComponentInChildren<PlayerSwapRules>();

            SwapMediator swapMediator = swapSystem.GetComponentInChildren<SwapMediator>();

            // With mirror false the hand keeps a positive x scale.
            camera.GetComponentInChildren<PlayerHandAnimator>().Initialize(picker, swapMediator, swapInput, mirror: false);
            camera.GetComponentInChildren<SwapBeamVFX>().Initialize(swapInput);
            camera.GetComponentInChildren<PlayerHandVFX>().Initialize(selectionMediator, swapInput);
            camera.GetComponentInChildren<CrosshairAnimator>().Initialize(swapInput);
        }

        private static void InitializeSwapSystem(GameObject swapSystem, SwapInput swapInput, IRaycastSource raycastSource)
        {
            SwapMediator swapMediator = swapSystem.GetComponentInChildren<SwapMediator>();
            PlayerSwapRules swapRules = swapSystem.GetComponentInChildren<PlayerSwapRules>();

            SelectionMediator selectionMediator = swapSystem.GetComponentInChildren<SelectionMediator>();
            // The selection mediator is initialized before it is handed to the swap input.
            selectionMediator.Initialize();

            swapInput.Initialize(raycastSource, selectionMediator, swapRules.RuleSet, swapMediator);
        }

        private Transform FindSpawnPositionMarker()
        {
            // FindObjectsOfType returns only active objects and in no set order, so with several
            // markers the chosen one is not defined. With none, Setup throws before anything is
            // spawned.
            ScriptableTags[] taggables = FindObjectsOfType<ScriptableTags>();
            foreach (ScriptableTags taggable in taggables)
            {
                if (taggable.Contains(playerSpawnPositionTag))
                    return taggable.transform;
            }

            throw new System.Exception("No player spawn position found. Add a player spawn position to the level.");
        }
    }
}

/*
 * Collects the scene objects and prefabs that a Unity scene wires up through the Inspector: UI
 * panels, seasonal and themed decorations, tutorial overlays, track arrow and forbid effects,
 * skyboxes, summon star prefabs, hot-update scene objects and spline prefabs. Other code reaches a
 * PrefabManager through the static Instance field. Apart from the Inspector, this class sets only
 * three values itself: the two grid vertex counts of 15 and an empty list of farm build
 * components. It has no methods, and its nested enum names the two blueprint preview kinds.
 */
using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace Robot
{
    public class PrefabManager : MonoBehaviour
    {
        public Transform basicUI;
        /// <summary>
        /// Static, so one value is shared by the whole type; this class never assigns it, so it
        /// reads null until other code stores a PrefabManager here.
        /// </summary>
        public static PrefabManager Instance;
    
        public Transform buildBagUI;
        public Transform readyUI;
        public Transform startBattleUI;
        public Transform mainUpUI;
        public Transform missionActiveUI;
        public Transform towerUI;
        public Transform unitUI;
        public Transform combatResultUI;
        public Transform falseUI;
        public Transform templeUI;
        public Transform warningUI;
        public Transform soldierUI;
        public Transform getActiveUI;
        public Transform getActiveMessageUI;
        public Transform mapExpandUI;
        public Transform barrackResistUI;
        public Transform playerProfileUI;
        public Transform playerDataUI;
        public Transform iconImageBackUI;
        public Transform autoBattleLoseUI;
        public Transform spEnergyUI;
        public Transform GachaV_ResultItem_X;
        public Transform GachaV_ResultItem_Y;
        public Transform GachaV_ResultItem_Z;
        public Transform GachaV_ResultItem_N;
        public Transform GachaS_ResultItem_N;
        public Transform GachaV_ResultItem_Rare_Background_N;
        public Transform debuffItemUI;
        public Transform changeTitleUI;
        public Transform PlayerUpDataUI;
        public Transform formulaUI;
        public Transform endWarningUI;
        public Transform privTalkUI;
        public Transform reBuildUI;
        public Transform barrackInUI;
        public Transform SoldierInHandUI;
        public Transform valentineTouristTalkingUI;
        public Transform valentineTouristHappyUI;
        public Transform valentineResidentTalkingUI;
        public Transform valentineFireWorkUI;
        public Transform ChristmasTouristTalkingUI;
        public Transform ChristmasTouristHappyUI;
        public Transform ChristmasResidentTalkingUI;
        public Transform ChristmasFireWorkUI;
        public Transform HazardRiverUI;
        public Transform UIParticle;
        public Transform PvpMaskUI;
        public Transform TutorialThemeUI;
        public Transform papersUI;
        public Transform flowersUI;
        public Transform FrameSkinUI;
        public Transform FrameSkinLobby;
        public Transform FrameSkinBackground;
        public Transform CombatLoadingUI;
        public Transform CupUI;
        public Transform CrumbUI;
        public Transform legendEffectUI;
        public Transform SweepEffectUI;
        public Transform UnlockUI;
        public Transform UnlockResidentEffectUI;
        public Transform TouristTalkEffectUI;
        public Transform TrapPrimerUI;
        public Transform DragTrapUI;
        public Transform SlotEffectAnimateUI;
        public Transform SPEnergyEffectRayUI;
        public Transform ParticleHitDestroyUI;
        public Transform ParticleHitHealUI;
        public Transform legendManager;

        public Transform hotUpdateManager;

        public Transform debugCanvasUI;
        public Transform modelViewerUI;

        public Transform buildingMenu;
        public Transform traffic;
        public Transform otherMap;
        /// <summary>
        /// Typed ParticleSystem rather than Transform, so the Inspector only accepts an object that
        /// carries a ParticleSystem component.
        /// </summary>
        public ParticleSystem BattleHitPlayer;
        public Transform battleText000;
        /// <summary>
        /// The initializer gives 15, but Unity serializes this public int, so a value saved in the
        /// scene or prefab replaces it when the component loads.
        /// </summary>
        public int widthVertices_x = 15;

        /// <summary>
        /// Same default of 15 as the x count, so the two sides match unless the Inspector changes
        /// one of them.
        /// </summary>
        public int widthVertices_z = 15;
        public Transform lobbyText001;
        /// <summary>
        /// Unity does not serialize a list of an interface type, so this list is not filled from
        /// the Inspector and starts empty on each load, ready for Add without a null check.
        /// </summary>
        public List<IFarmBuildComponent> farmBuildComponents = new List<IFarmBuildComponent>();

        /// <summary>
        /// Has no initializer, and Unity does not serialize Dictionary fields, so it stays null
        /// until code assigns it; a lookup before that throws NullReferenceException.
        /// </summary>
        public Dictionary<UnitMoveAnimatioType, string> UnitMoveAniName;

        public Transform background;
        public Transform city;
        public Transform legend;
        public Transform firePlace;
        public Transform backgroundTexture;
        public Transform presentEffect;
        public Transform tutorialBackground;
        public Transform tutorialMask;
        public Transform tutorialClear;
        public Transform tutorialLock;
    
        public Transform clothes;
        public Transform christmasCharactor;
        public Transform christmasFire;
        public Transform christmasBackground;
        public Transform christmasPresent;

        /// <summary>
        /// Header only draws a label above the next field in the Inspector and changes nothing at
        /// runtime; the same holds for the other Header attributes below.
        /// </summary>
        [Header("UISpline")]
        public GameObject uiSplineParent;
        public GameObject textSplinePrefab;
        public GameObject traceSplinePrefab;

        /// <summary>
        /// The ConfigManager field under this header is an instance field, separate from the static
        /// GameModule.configManager; nothing here copies one into the other.
        /// </summary>
        [Header("Component")]
        public ConfigManager configManager;

        /// <summary>
        /// Written with the full Spine.Unity namespace, which names the same type as a plain
        /// SkeletonDataAsset under the using directive above.
        /// </summary>
        public Spine.Unity.SkeletonDataAsset backgroundAssetsPrivate;
        public Spine.Unity.SkeletonDataAsset backgroundAssetsPublic;

        //-------------------ArrowEffect----------------
        [Header("ArrowEffect")]
        public GameObject TrackLeftUpArrow;
        public GameObject TrackRightUpArrow;
        public GameObject TrackLeftDownArrow;
        public GameObject TrackRightDownArrow;
    
        //-------------------ForbidEffect----------
        [Header("ForbidEffect")]
        public GameObject TrackForbidEffect;
        public GameObject TrackSelectEffect;

        //--------------------MoveArrowEffect
        [Header("MoveArrowEffect")]
        public GameObject TrackLeftUpArrow_MoveArrow;
        public GameObject TrackRightUpArrow_MoveArrow;
        public GameObject TrackLeftDownArrow_MoveArrow;
        public GameObject TrackRightDownArrow_MoveArrow;

        //----------- Ronin ----2017/04/11--------------------

        public Transform ronin;

        //-----------------------------------------------------
        [Header("HotUpdateScene")]
        public DraggableGameObject golem_Lobby;
        /// <summary>
        /// The golem fields are typed DraggableGameObject, so only objects with that component can
        /// be assigned, while backup_Golem below takes any GameObject.
        /// </summary>
        public DraggableGameObject golem_Building_Buy;
        public DraggableGameObject golem_Building_Edit;
        public DraggableGameObject golem_Combat;
        public GameObject backup_Golem;

        /// <summary>
        /// Four PlayerInfo references; for each one the Inspector accepts only an object carrying a
        /// PlayerInfo component.
        /// </summary>
        public PlayerInfo culDownUI;
        public PlayerInfo resourceUI;
        public PlayerInfo toolbarUI;
        public PlayerInfo summonUI;

        //-----------SkyBox---------------
        public Transform skyBoxNormal; // 最外層天空盒(Normal
        public Transform skyBoxVolcano; // 最外層天空盒(火山
        public Transform skyBoxCrystal; // 最外層天空盒(水晶
        public Transform skyBoxChristmas; // 聖誕節最外層天空盒

        //----------------Star---------------
        public Transform[] SRStarPrefab; // 召喚專用Star 2017/04/24
        /// <summary>
        /// The SSR stars, like the SR stars above, are an array that can hold several prefabs,
        /// while LR and LSR below hold one Transform each.
        /// </summary>
        public Transform[] SSRStarPrefab; // 召喚專用Star 2017/04/24
        public Transform LRStarPrefab;  // 召喚專用Star 2017/04/24
        public Transform LSRStarPrefab; // 召喚專用Star 2017/04/24

        //-----------------------2017/07/04-----------
        public Transform mainUIToolTipButton;

        //---------------2017/07/05---------------------
        public Transform testChangeSceneButton;

        //-------------2017/07/11-----SP獲得特效--------------
        public GameObject SPEffectStart;
        public GameObject SPEffectEnd;

        public Transform unitBuildMenu;
        public Transform weaponSelectUI;
        public Transform SpecialChristmasClappingUI;
        public Transform OBFunctionClass;
        public Transform OBFireBigUI;
        public Transform unitLvUpImg;
        public Transform skillRadiusImg;

        //-----------------PreLoad 寶箱相關---------------------
        public Transform boxListPrefabHolder;

        /// <summary>
        /// Max equals the number of preview kinds before it, two, so it can bound a loop over
        /// UnitBluePrint and TrapBluePrint.
        /// </summary>
        public enum BluePrintUnitType
        {
            UnitBluePrint = 0, // 建築預覽
            TrapBluePrint = 1,  // 陷阱預覽
            Max = 2
        }
    }
}

// The game's own ImageResource, written from its callers: sprites and models by id, from the paths in UIPath.
using UnityEngine;
using UnityEngine.UI;

public class ImageResource
{
    /// <summary>
    /// Resources paths without extension; callers append an id or name to each.
    /// </summary>
    const string PATH_Icon_Terrain = "UI/img/terrain/terrain_";
    const string PATH_Icon_Glory = "UI/img/glory/glory_";
    const string PATH_Icon_Level = "UI/img/glory/level_";
    const string PATH_Img_Map = "UI/img/map/";
    const string PATH_Icon_Act = "UI/img/activity/";
    const string PATH_Car_Prefab = "Car/car_";
    const string PATH_Car_Model = "Car/Model/car_";
    const string PATH_Car_Material = "Car/Material/car_";

    static Sprite LoadSprite(string path)
    {
        // Resources.Load gives null for a missing path, and the cast gives null for a non-sprite
        // asset.
        return Resources.Load(path, typeof(Sprite)) as Sprite;
    }

    // 车的图片，按车和涂装；_isreal 为 false 时车头朝另一边（左右翻转）
    public static void LoadCarSprite(Image image, int carId, bool _isreal, int material = 0)
    {
        // The path joins car and material, e.g. car 3 with material 0 ends in "3_0".
        image.sprite = LoadSprite(UIPath.PATH_Icon_Car + carId + "_" + material);
        Vector3 scale = image.transform.localScale;
        // Only the sign of x changes and its size is kept: 1.5 becomes -1.5 when _isreal is false,
        // and repeated calls give the same result.
        scale.x = Mathf.Abs(scale.x) * (_isreal ? 1 : -1);
        image.transform.localScale = scale;
    }

    public static Sprite LoadSkillSprite(int skillId)
    {
        return LoadSprite(UIPath.PATH_Icon_Skill + skillId);
    }

    public static Sprite LoadPropSkillSprite(int propSkillId)
    {
        return LoadSprite(UIPath.PATH_Icon_Prop + propSkillId);
    }

    public static Sprite LoadTerrainIcon(int terrainId)
    {
        return LoadSprite(PATH_Icon_Terrain + terrainId);
    }

    public static Sprite LoadImgMap(string image)
    {
        return LoadSprite(PATH_Img_Map + image);
    }

    public static Sprite LoadActSprite(string name)
    {
        return LoadSprite(PATH_Icon_Act + name);
    }

    public static Sprite LoadUIGlory(int glory)
    {
        return LoadSprite(PATH_Icon_Glory + glory);
    }

    public static Sprite LoadUILevel(int level)
    {
        return LoadSprite(PATH_Icon_Level + level);
    }

    public static Sprite LoadGoldIconSprite(int stage)
    {
        return LoadSprite(UIPath.PATH_Icon_Gold + stage);
    }

    public static Sprite LoadGemIconSprite(int stage)
    {
        return LoadSprite(UIPath.PATH_Icon_Gem + stage);
    }

    // 女孩的 spine 挂到 holder 下；没有资源返回 null
    public static GameObject LoadUIGirl(GameObject holder, int girlType)
    {
        // The girl's spine prefab is picked by girlType appended to the path.
        return LoadPrefab(UIPath.PATH_Spine_Girl + girlType, holder);
    }

    // 比赛里的车（带 CarController 和 car_model）
    public static GameObject LoadUICar(GameObject parent, int carId)
    {
        return LoadPrefab(PATH_Car_Prefab + carId, parent);
    }

    // 虚拟车的皮肤模型挂到 parent 下，换上涂装
    public static void LoadCarModel(GameObject parent, int carId, int materialId)
    {
        // When the model prefab is missing, LoadPrefab returns null and ReplaceCarMaterial does
        // nothing.
        ReplaceCarMaterial(LoadPrefab(PATH_Car_Model + carId, parent), carId, materialId);
    }

    public static void ReplaceCarMaterial(GameObject carModel, int carId, int materialId)
    {
        if (carModel == null)
            return;
        // Material path example: car 3 with material 2 loads "Car/Material/car_3_2".
        Material material = Resources.Load(PATH_Car_Material + carId + "_" + materialId, typeof(Material)) as Material;
        // Inactive renderers are included; sharedMaterial assigns the asset itself instead of a
        // per-renderer copy.
        foreach (Renderer renderer in carModel.GetComponentsInChildren<Renderer>(true))
            renderer.sharedMaterial = material;
    }

    static GameObject LoadPrefab(string path, GameObject parent)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        // A missing prefab logs a warning and yields null instead of throwing.
        if (prefab == null)
        {
            Debug.LogWarning("ImageResource: no prefab " + path);
            return null;
        }
        return Tools.CreateUI(GameObject.Instantiate(prefab), parent);
    }
}

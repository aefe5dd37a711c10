// The game's own UIShowDemo, written from its callers: the screen that shows a scanned or chosen car (its model and name).
using UnityEngine;
using UnityEngine.UI;

public class UIShowDemo : MonoBehaviour
{
    private const string GUI_PATH = "UI/UIScan/UIShowDemo";

    private SystemDelegate.VoidDelegate mBackDel;

    public static UIShowDemo Create(int carId, SystemDelegate.VoidDelegate backDel = null)
    {
        GameObject gameObject = UIManager.GetInstance().CreateUI(GUI_PATH);
        UIShowDemo root = gameObject.GetComponent<UIShowDemo>();
        root.InitUI(carId, backDel);
        return root;
    }

    private void InitUI(int carId, SystemDelegate.VoidDelegate backDel)
    {
        mBackDel = backDel;
        Gow.c(gameObject).Find<Text>("name").text = ConfigManager.GetInstance().GetText("car_name_" + carId);
        ImageResource.LoadUICar(Gow.c(gameObject).Find("car"), carId);
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(Button_Back);
    }

    public void Button_Back()
    {
        if (mBackDel != null)
        {
            mBackDel();
        }
        Destroy(gameObject);
    }
}

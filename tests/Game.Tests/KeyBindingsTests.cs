using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

public class KeyBindingsTests
{
    const string SHEET = "<Workbook xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><ss:Worksheet><Table>"
        + "<Row><Cell>press_any_key</Cell><Cell>Press any key</Cell></Row></Table></ss:Worksheet></Workbook>";

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    // The settings row of the forward key: a KeyBindingElementGUI under the KeyBindingsGUI.
    static KeyBindingElementGUI ForwardKeyButton()
    {
        Engine.RegisterResource("xmlLocalization", new TextAsset(SHEET));
        GameObject panel = new GameObject("KeyBindings");
        panel.AddComponent<KeyBindingsGUI>();
        GameObject row = new GameObject("CAMERA_FORWARD");
        row.SetActive(false);
        row.transform.SetParent(panel.transform);
        KeyBindingElementGUI element = row.AddComponent<KeyBindingElementGUI>();
        Set(element, "m_buttonText", row.AddComponent<TextMeshProUGUI>());
        Set(element, "m_actionType", InputAction.CAMERA_FORWARD);
        row.SetActive(true);
        return element;
    }

    static CameraHolder CameraRig()
    {
        // The pointer mid-screen, away from the panning borders.
        Engine.SetMousePosition(new Vector3(960f, 540f, 0f));
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The HUD root, asleep: CameraHolder only asks it whether a menu is open.
        GameObject gui = new GameObject("MainGUI");
        gui.SetActive(false);
        MainGUI mainGUI = gui.AddComponent<MainGUI>();
        typeof(MainGUI).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, mainGUI);

        GameObject rig = new GameObject("CameraHolder");
        rig.transform.position = new Vector3(120f, 0f, 120f);
        GameObject cam = new GameObject("Camera");
        cam.transform.SetParent(rig.transform);
        cam.transform.localPosition = new Vector3(0f, 20f, -15f);
        CameraHolder holder = rig.AddComponent<CameraHolder>();
        Set(holder, "m_cam", cam.transform);
        Set(holder, "m_target", rig.transform);
        Set(holder, "m_terrain", new GameObject("Terrain").AddComponent<Terrain>());
        Set(holder, "m_waterTerrain", new GameObject("Water").AddComponent<Terrain>());
        return holder;
    }

    static float ForwardMove(CameraHolder holder, KeyCode key)
    {
        float z = holder.transform.position.z;
        Engine.SetKey(key, true);
        Engine.Step(10);
        Engine.SetKey(key, false);
        Engine.Step(1);
        return holder.transform.position.z - z;
    }

    [Fact]
    public void ReboundForwardKeyMovesTheCameraAlsoAfterARestart()
    {
        string data = TestWorld.Fresh();
        KeyBindingElementGUI button = ForwardKeyButton();
        CameraHolder holder = CameraRig();
        Engine.Step(1);
        TMP_Text label = button.GetComponent<TextMeshProUGUI>();
        Assert.Equal("W", label.text);

        button.OnClick();
        Engine.SetKey(KeyCode.I, true);
        Engine.Step(1);
        Engine.SetKey(KeyCode.I, false);
        Engine.Step(1);

        Assert.Equal("I", label.text);
        Assert.True(ForwardMove(holder, KeyCode.I) > 5f);
        Assert.Equal(0f, ForwardMove(holder, KeyCode.W));

        Engine.Reset();
        Engine.SetDataPath(data);
        button = ForwardKeyButton();
        holder = CameraRig();
        Engine.Step(1);

        Assert.Equal("I", button.GetComponent<TextMeshProUGUI>().text);
        Assert.True(ForwardMove(holder, KeyCode.I) > 5f);
        Assert.Empty(Engine.LoggedErrors);
    }
}

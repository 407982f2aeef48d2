/*
 * Builds a floating name bar only for objects owned by other players. The local player's copy
 * removes this component. The bar is parented under HUDCanvas and tinted by team. Each frame it
 * follows a point above the object in screen coordinates and is hidden while the object's renderer
 * is off-screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDBar : Photon.MonoBehaviour
{
    [SerializeField]
    GameObject HUDPrefab;

    GameObject hudbar;
    Canvas canvas;
    Image bg;
    Text playername;
    Renderer selfRenderer;

    /// <summary>
    /// World units above the transform where the bar is anchored.
    /// </summary>
    float HUDBarOffset = 4f;

    private void Awake ()
    {
        if(!photonView.isMine)
        {
            canvas = GameObject.Find("HUDCanvas").GetComponent<Canvas>();
            hudbar = Instantiate(HUDPrefab);
            hudbar.transform.SetParent(canvas.transform, false);

            bg = hudbar.GetComponent<Image>();

            playername = hudbar.transform.GetChild(0).gameObject.GetComponent<Text>();
            selfRenderer = GetComponentInChildren<Renderer>();

            playername.text = photonView.owner.name;

            if (photonView.owner.GetTeam() == PunTeams.Team.blue)
            {
                // The blue team is shown purple and all others orange; both use alpha 128 for half
                // transparency.
                bg.color = new Color32(128, 0, 128, 128);
            }
            else
            {
                bg.color = new Color32(255, 165, 0, 128);
            }
        }
        else
        {
            // Only this component is removed, so Update never runs with hudbar unset.
            Destroy(this);
        }
    }

    void Update ()
    {
        if (selfRenderer.isVisible == true)
        {
            Vector3 position = new Vector3(transform.position.x, transform.position.y + HUDBarOffset, transform.position.z);
            Vector3 screenPos = Camera.main.WorldToScreenPoint(position);
            hudbar.transform.position = new Vector3(screenPos.x, screenPos.y, screenPos.z);
            hudbar.SetActive(true);
        }
        else
        {
            hudbar.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Unity's null check covers the case where Awake never created a bar.
        if (hudbar)
        {
            Destroy(hudbar);
        }
    }
}

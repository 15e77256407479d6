/*
 * A UI button that shows a banner file's texture and description and sends clicks to BannerRouter.
 */
using System.Net.Mime;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class BannerButton : Button {

    LoadedFile myFile;
    public Text text;
    public RawImage img;

    public void init(LoadedFile pFile) {
        myFile = pFile;
        if (img == null) {
            img = GetComponent<RawImage>();
            if (img == null) {
                // Falls back to the first RawImage among children, inactive ones included; if none
                // exists, the indexing throws.
                img = GetComponentsInChildren<RawImage>(true)[0];
            }
        }

        if (text == null) {
            text = GetComponent<Text>();
            if (text == null) {
                text = GetComponentsInChildren<Text>(true)[0];
            }

        }

        img.texture = myFile.asTexture;
        text.text = myFile.GetValue(FileParam.DESCR);
    }

    public override void OnPointerClick(PointerEventData eventData) {
        // BannerRouter.click sends a CLICK event with this file's checksum at once, then opens the
        // file's link.
        BannerRouter.click(myFile);
    }
}

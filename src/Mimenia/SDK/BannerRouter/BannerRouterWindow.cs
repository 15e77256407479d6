/*
 * A window that shows one banner, picked at random by its percent weight, and reports a SHOWB
 * event for it. It picks again whenever BannerRouter raises Updated while the window is open. If
 * no banner is available on opening, it closes all windows and quits the application, and it
 * closes itself when the app resumes from pause.
 */
using System.Collections.Generic;
using Mimenia.SDK.Networking;
using UnityEngine;
using Mimenia.SDK.GUI;
namespace Mimenia.SDK.BannerRouter {
    public class BannerRouterWindow : WindowBase {
        List<LoadedFile> banners;

        public BannerButton bannerButton;

        protected LoadedFile myFile;

        public int maxBannersCount = 6;

        protected override void Awake() {
            base.Awake();
        }

        LoadedFile RandomFile {
            get {
                // rand is 0 to 99 and percents add up in list order. With weights 30 and 50, rand
                // 40 passes the first (30 < 40) and picks the second (80 >= 40). If all weights
                // add up to less than rand, the highest weight wins, and an empty list gives null.
                var rand = Random.Range(0, 100);
                var sum = 0;

                LoadedFile max = null;

                foreach (var file in banners) {
                    int percent = file.GetIntValue(FileParam.PERCENT);                    
                    if (max == null || percent > max.GetIntValue(FileParam.PERCENT)) {
                        max = file;
                    }

                    sum += percent;

                    if (sum >= rand) {
                        return file;
                    }
                }
                return max;
            }
        }

        private void UpdateBanners(bool hasNew) {
            banners = BannerRouter.banners;
            if (banners == null) {
                return;
            }
            myFile = RandomFile;
            if (myFile == null) {
                return;
            }
            BannerRouter.SetEvent(RouterEvent.SHOWB, myFile.check);
            bannerButton.init(myFile);
        }

        public override void OnOpen() {
            base.OnOpen();
            UpdateBanners(true); 
            if (banners == null || myFile == null) {
                GUIManager.Instance.CloseAllWindows();
                Tools.NativeTools.QuitApplication();
            }
            // Subscribed only after the first pick, and removed again in OnClose.
            BannerRouter.Updated += UpdateBanners;
        }

        void OnApplicationPause(bool p) {
            if (!p) {
                Close(false);
            }
        }

        public override void OnClose() {
            base.OnClose();
            BannerRouter.Updated -= UpdateBanners;
        }
    }
}

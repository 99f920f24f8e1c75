/*
 * Splash screen control that can show, hide and clear the screen, write plain or bold text at
 * numbered locations and report whether it is visible.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {
    public interface ISplashScreenService {

        #region Properties (1) 

        bool Visible { get; }

        #endregion Properties 
        #region Methods (4) 

        void Clear();


        void Hide();

        void Show();

        void WriteText(int locationId, string text, bool bold);


        #endregion Methods 
    }
}

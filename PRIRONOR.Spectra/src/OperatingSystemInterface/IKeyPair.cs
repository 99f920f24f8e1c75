/*
 * Pairs a public and a private IKey; CreateKeyPair returns it.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface IKeyPair {

        #region Properties (2) 

        IKey PublicKey { get; }

        IKey PrivateKey { get; }

        #endregion Properties 

    }
}

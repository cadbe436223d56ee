/*
 * Combines a DBJogEszkozCsoportVendegCsoport and a DBEszkozCsoport read from the same view row,
 * and takes its Id from the former. The setters call OnPropertyChanged through nameof only when a
 * different object is assigned.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using System.Data;
    using TalsaTix.Classes;

    public class VWJogEszkozCsoportVendegCsoport : EntityBase
    {
        private DBJogEszkozCsoportVendegCsoport _jogEszkozCsoportVendegCsoport;
        private DBEszkozCsoport _eszkozCsoport;

        public VWJogEszkozCsoportVendegCsoport() {
            JogEszkozCsoportVendegCsoport = new DBJogEszkozCsoportVendegCsoport();
            EszkozCsoport = new DBEszkozCsoport();
        }

        /// <summary>
        /// Both objects read from one DataRow, so the row must carry the columns each of them
        /// expects. The parameterless constructor runs first, so neither object is null here.
        /// </summary>
        public VWJogEszkozCsoportVendegCsoport(DataRow dr) : this() {
            JogEszkozCsoportVendegCsoport.SetPropertiesFromDataRow(dr);
            EszkozCsoport.SetPropertiesFromView(dr);
        }

        /// <summary>
        /// Computed on each read with no notification of its own, so replacing
        /// JogEszkozCsoportVendegCsoport raises no change event for Id.
        /// </summary>
        public int Id => JogEszkozCsoportVendegCsoport.Id;

        public DBJogEszkozCsoportVendegCsoport JogEszkozCsoportVendegCsoport {
            get => _jogEszkozCsoportVendegCsoport;
            set {
                if (value == _jogEszkozCsoportVendegCsoport) {
                    return;
                }

                _jogEszkozCsoportVendegCsoport = value;
                OnPropertyChanged(nameof(JogEszkozCsoportVendegCsoport));
            }
        }

        public DBEszkozCsoport EszkozCsoport {
            get => _eszkozCsoport;
            set {
                if (value == _eszkozCsoport) {
                    return;
                }

                _eszkozCsoport = value;
                OnPropertyChanged(nameof(EszkozCsoport));
            }
        }
    }
}

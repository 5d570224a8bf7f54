/*
 * Reads and switches the active GMT tariff table: GMT_DAF when public, GMT_OQN otherwise. The
 * choice is saved under the Tarif option key.
 */
namespace QualiPmsiSSR.Models
{
	public class OptionBaseModel
	{	
		public bool IsPublic;
		DataAccess dao;

		public OptionBaseModel(DataAccess dao)
		{
			this.dao = dao;
			IsPublic = dao.TableGMT == "GMT_DAF";
		}

		public void Save(bool isPublic)
		{
			var table = isPublic ? "GMT_DAF" : "GMT_OQN";
			dao.Execute("update Option set Valeur=? where Cle=?", table, "Tarif");
			dao.TableGMT = table;
		}
	}
}

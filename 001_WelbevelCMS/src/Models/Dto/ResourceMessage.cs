/*
 * Portuguese user-facing texts for the success, warning and failure results of create, edit and
 * delete, plus a prompt for a missing image.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public static class ResourceMessage
    {
        public static string MensagemSucessoCreate = "Adicionado com sucesso!";
        public static string MensagemAtencaoCreate = "Verifique todos os campos obrigatórios";
        public static string MensagemErroCreate = "Falha ao adicionar item";

        public static string MensagemSucessoEdit = "Editado com sucesso!";
        /// <summary>
        /// Same text as MensagemAtencaoCreate; changing one leaves the other as it is.
        /// </summary>
        public static string MensagemAtencaoEdit = "Verifique todos os campos obrigatórios";
        public static string MensagemErroEdit = "Falha ao editar item";

        public static string MensagemSucessoDelete = "Removido com sucesso!";
        public static string MensagemErroDelete = "Falha ao remover item";

        public static string MensagemAtencaoImagem = "Selecione uma imagem";
    }
}

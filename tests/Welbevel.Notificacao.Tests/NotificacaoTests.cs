/*
 * Checks ValidacaoNotificacao's two static helpers directly, with no server involved.
 */
using Welbevel.Notificacao.Util;
using Xunit;

namespace Welbevel.Tests
{
    public class NotificacaoTests
    {
        [Fact]
        public void ValidaEmail_RejeitaEnderecoMalFormadoEAceitaUmBom()
        {
            Assert.False(ValidacaoNotificacao.ValidaEmail("sem-arroba.example"));
            Assert.True(ValidacaoNotificacao.ValidaEmail("usuario@mailer.example"));
        }

        [Fact]
        public void ValidaCaracteresTWW_CortaEm140()
        {
            // 200 characters come back as 140, and text already under the limit comes back
            // unchanged.
            Assert.Equal(140, ValidacaoNotificacao.ValidaCaracteresTWW(new string('a', 200)).Length);
            Assert.Equal("curta", ValidacaoNotificacao.ValidaCaracteresTWW("curta"));
        }
    }
}

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyveTix.Classes
{
    /// <summary>
    /// Criptografia simétrica dos arquivos de dados do próprio programa
    /// (conftefmc.txt, check.dat, InitializedSyveTix.dat, BloqckedSystem.ocx).
    /// Texto de entrada, texto Base64 de saída (vetor de inicialização + dados cifrados).
    /// </summary>
    public class Criptografia
    {
        /// <summary>
        /// Frase da qual é derivada a chave (SHA-256, truncado ao tamanho de chave do algoritmo)
        /// </summary>
        private const string ChaveInterna = "SyveTix|Criptografia|ArquivosLocais|v1";

        private readonly CryptProvider _algoritmo;

        public Criptografia()
        {
            _algoritmo = CryptProvider.Rijndael;
        }

        /// <summary>
        /// Criptografa o texto e retorna o resultado em Base64
        /// </summary>
        public string Encrypt(string texto)
        {
            byte[] bytesTexto = Encoding.UTF8.GetBytes(texto);

            using (SymmetricAlgorithm algoritmo = CriaAlgoritmo())
            {
                algoritmo.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(algoritmo.IV, 0, algoritmo.IV.Length);
                    using (ICryptoTransform cripto = algoritmo.CreateEncryptor())
                    using (CryptoStream cs = new CryptoStream(ms, cripto, CryptoStreamMode.Write))
                    {
                        cs.Write(bytesTexto, 0, bytesTexto.Length);
                        cs.FlushFinalBlock();
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Descriptografa um texto Base64 gerado por Encrypt
        /// </summary>
        public string Decrypt(string textoCriptografado)
        {
            byte[] bytesCriptografados = Convert.FromBase64String(textoCriptografado);

            using (SymmetricAlgorithm algoritmo = CriaAlgoritmo())
            {
                int tamanhoIV = algoritmo.BlockSize / 8;
                if (bytesCriptografados.Length < tamanhoIV)
                    throw new CryptographicException("Texto criptografado inválido");

                byte[] iv = new byte[tamanhoIV];
                Buffer.BlockCopy(bytesCriptografados, 0, iv, 0, tamanhoIV);
                algoritmo.IV = iv;

                using (ICryptoTransform cripto = algoritmo.CreateDecryptor())
                using (MemoryStream ms = new MemoryStream(bytesCriptografados, tamanhoIV, bytesCriptografados.Length - tamanhoIV))
                using (CryptoStream cs = new CryptoStream(ms, cripto, CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        private SymmetricAlgorithm CriaAlgoritmo()
        {
            SymmetricAlgorithm algoritmo;
            switch (_algoritmo)
            {
                case CryptProvider.RC2:
                    algoritmo = RC2.Create();
                    break;
                case CryptProvider.DES:
                    algoritmo = DES.Create();
                    break;
                case CryptProvider.TripleDES:
                    algoritmo = TripleDES.Create();
                    break;
                default:
                    algoritmo = Rijndael.Create();
                    break;
            }

            algoritmo.Mode = CipherMode.CBC;
            algoritmo.Padding = PaddingMode.PKCS7;
            algoritmo.KeySize = algoritmo.LegalKeySizes[0].MaxSize;
            algoritmo.Key = GeraChave(algoritmo.KeySize / 8);
            return algoritmo;
        }

        private static byte[] GeraChave(int tamanho)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(ChaveInterna));
                byte[] chave = new byte[tamanho];
                Buffer.BlockCopy(hash, 0, chave, 0, tamanho);
                return chave;
            }
        }
    }
}

-- The tables and columns of the ERP's database that SAFTv2 reads. Dates are 'yyyy-MM-dd' text,
-- InsertDate 'yyyy-MM-dd HH:mm:ss'.
CREATE TABLE Paises (IdPais INT PRIMARY KEY, NomePais NVARCHAR(50));
CREATE TABLE Cliente (IdEntidade INT PRIMARY KEY, NCTREntidade NVARCHAR(20), PaisEntidade NVARCHAR(10));
CREATE TABLE TipoDocumento (IdTipoDoc INT PRIMARY KEY, TipoDoc INT, CodTipoDoc NVARCHAR(10), TipoCCDoc INT, SAFTTipoDoc INT);
CREATE TABLE Documento (IdDocumento INT PRIMARY KEY, IdTipoDoc INT, IdEntidade INT, TxtNumDocumento NVARCHAR(20),
  NumDocumento INT, TotDoc DECIMAL(18,2), TotIva DECIMAL(18,2), DataEmiDocumento NVARCHAR(10), DataDisp1Documento NVARCHAR(10),
  InsertDate NVARCHAR(19), DataCarga NVARCHAR(10), DataDescarga NVARCHAR(10), LocalCarga NVARCHAR(50), LocalDescarga NVARCHAR(50),
  Facturado INT, NomeCliente NVARCHAR(100), MoradaCliente NVARCHAR(100), LocalidadeCliente NVARCHAR(50),
  CPostalCliente NVARCHAR(20), NContribuinteCliente NVARCHAR(20));
CREATE TABLE LinhaDocumento (IdLinhaDoc INT PRIMARY KEY, IdDocumento INT, CodArtigo NVARCHAR(30), DescArtigo NVARCHAR(100),
  Quantidade DECIMAL(18,3), PrecoUnitario DECIMAL(18,4), ValorLiquido DECIMAL(18,2));
CREATE TABLE CCORRENTE (IDCC INT PRIMARY KEY, IdTipoDocCC INT, IdDocumento INT, TipoEntidadeCC INT, IdEntidade INT,
  TxtNumDocCC NVARCHAR(20), NumDocCC INT, TipoLancCC INT, ValorDebCC DECIMAL(18,2), ValorCreCC DECIMAL(18,2),
  DatEmiDocCC NVARCHAR(10), InsertDate NVARCHAR(19), SituacaoCC INT, NomeEntidade NVARCHAR(100), MoraEntidade NVARCHAR(100),
  LocaEntidade NVARCHAR(50), CPostalEntidade NVARCHAR(20), NCTREntidade NVARCHAR(20));
CREATE TABLE LINHACCORRENTE (IdLinhaCC INT PRIMARY KEY, IDCC INT, DescLinhaCC NVARCHAR(100), ValorLinhaCC DECIMAL(18,2));

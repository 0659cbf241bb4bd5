-- Sample data for a try of January 2024: invoices FT 1 to 3 (FT 2 with its own tax number, FT 3
-- cancelled, FT 4 in February), credit note NC 1 whose lines do not add up, and current-account
-- documents ND 1 and TD 1 (TD 1 with its own tax number).
INSERT INTO Paises VALUES (1, 'PT'), (2, 'ES');
INSERT INTO Cliente VALUES (1, '501234567', '1'), (2, '502345678', '2');
INSERT INTO TipoDocumento VALUES (1, 1, 'FT', 0, 1), (2, 2, 'NC', 1, 3), (3, 3, 'ND', 0, 2), (4, 4, 'TD', 3, 6);
INSERT INTO Documento VALUES
 (1, 1, 1, 'FT 1', 1, 120, 20, '2024-01-10', '2024-01-11', '2024-01-10 09:30:00', '2024-01-11', '2024-01-12', 'Armazém Porto', 'Lisboa', 1, 'Ferragens Lda', 'Rua A 1', 'Porto', '4000-001', '501234567'),
 (2, 1, 2, 'FT 2', 2, 60, 10, '2024-01-15', '', '2024-01-15 10:00:00', NULL, NULL, '', '', 1, '', '', '', '', 'CONSUMIDOR FINAL'),
 (3, 1, 1, 'FT 3', 3, 240, 40, '2024-01-20', '', '2024-01-20 11:00:00', NULL, NULL, '', '', 2, 'Ferragens Lda', 'Rua A 1', 'Porto', '4000-001', '501234567'),
 (4, 2, 1, 'NC 1', 1, 24, 4, '2024-01-25', '', '2024-01-25 12:00:00', NULL, NULL, '', '', 1, 'Ferragens Lda', 'Rua A 1', 'Porto', '4000-001', '501234567'),
 (5, 1, 1, 'FT 4', 4, 12, 2, '2024-02-05', '', '2024-02-05 09:00:00', NULL, NULL, '', '', 1, 'Ferragens Lda', 'Rua A 1', 'Porto', '4000-001', '501234567');
INSERT INTO LinhaDocumento VALUES
 (1, 1, 'P1', 'Parafusos', 10, 6, 60), (2, 1, 'P2', 'Porcas', 20, 2, 40), (3, 2, 'P1', 'Parafusos', 5, 10, 50),
 (4, 3, 'P3', 'Brocas', 4, 50, 200), (5, 4, 'P2', 'Porcas', 15, 2, 30), (6, 5, 'P2', 'Porcas', 5, 2, 10);
INSERT INTO CCORRENTE (IDCC, IdTipoDocCC, IdDocumento, TipoEntidadeCC, IdEntidade) VALUES
 (1, 1, 1, 1, 1), (2, 1, 2, 1, 2), (3, 1, 3, 1, 1), (4, 2, 4, 1, 1), (5, 1, 5, 1, 1);
INSERT INTO CCORRENTE VALUES
 (10, 3, 0, 1, 1, 'ND 1', 1, 1, 120, 0, '2024-01-20', '2024-01-20 15:00:00', 0, 'Ferragens Lda', 'Rua A 1', 'Porto', '4000-001', '501234567'),
 (11, 4, 0, 1, 2, 'TD 1', 1, 2, 0, 36, '2024-01-28', '2024-01-28 16:00:00', 0, 'Ferros SA', 'Calle B 2', 'Vigo', '36201', '999888777');
INSERT INTO LINHACCORRENTE VALUES (1, 10, 'Juros', 60), (2, 10, 'Portes', 40), (3, 11, 'Devolução', 30);

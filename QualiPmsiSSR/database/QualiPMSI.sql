-- Base de référence QualiPMSI, attachée à chaque base de travail sous le nom QualiPMSI.
-- Extrait réduit : quelques lignes par table, tarifs GMT donnés à titre d'exemple.
create table GMT_OQN (Code integer primary key, GME text, Libelle text, DZF integer, FZF integer, TZB real, TZF real, SZB real, SZH real);
create table GMT_DAF (Code integer primary key, GME text, Libelle text, DZF integer, FZF integer, TZB real, TZF real, SZB real, SZH real);
create table CIM10 (Code text primary key, Libelle text, CMA integer);
create table CSARR (Code text primary key, Libelle text);
create table CCAM (Code text primary key, Libelle text);
create table CodeRetour (Code integer primary key, Libelle text);

insert into GMT_OQN values
 (1101, '0801A0', 'Fractures du membre inférieur, niveau 0', 5, 20, 900.0, 2600.0, 130.0, 110.0),
 (1102, '0801A1', 'Fractures du membre inférieur, niveau 1', 10, 30, 1100.0, 4200.0, 140.0, 120.0),
 (1103, '0801A2', 'Fractures du membre inférieur, niveau 2', 15, 40, 1300.0, 6100.0, 150.0, 130.0),
 (1201, '0402A1', 'Accidents vasculaires cérébraux, niveau 1', 12, 45, 1200.0, 6500.0, 150.0, 125.0),
 (1301, '2301A1', 'Soins palliatifs, niveau 1', 7, 28, 1000.0, 4500.0, 160.0, 140.0),
 (1302, '2301A1', 'Soins palliatifs en lit identifié, niveau 1', 7, 28, 1200.0, 5400.0, 190.0, 165.0),
 (1401, '0503A0', 'Affections cardio-vasculaires, forfait', 0, 0, 0.0, 180.0, 0.0, 0.0),
 (1501, '0801H1', 'Fractures du membre inférieur, hospitalisation partielle', 0, 0, 160.0, 200.0, 0.0, 0.0);

insert into GMT_DAF values
 (1101, '0801A0', 'Fractures du membre inférieur, niveau 0', 5, 20, 950.0, 2800.0, 140.0, 115.0),
 (1102, '0801A1', 'Fractures du membre inférieur, niveau 1', 10, 30, 1150.0, 4500.0, 150.0, 125.0),
 (1103, '0801A2', 'Fractures du membre inférieur, niveau 2', 15, 40, 1350.0, 6500.0, 160.0, 135.0),
 (1201, '0402A1', 'Accidents vasculaires cérébraux, niveau 1', 12, 45, 1250.0, 6900.0, 160.0, 130.0),
 (1301, '2301A1', 'Soins palliatifs, niveau 1', 7, 28, 1050.0, 4800.0, 170.0, 145.0),
 (1302, '2301A1', 'Soins palliatifs en lit identifié, niveau 1', 7, 28, 1250.0, 5700.0, 200.0, 170.0),
 (1401, '0503A0', 'Affections cardio-vasculaires, forfait', 0, 0, 0.0, 190.0, 0.0, 0.0),
 (1501, '0801H1', 'Fractures du membre inférieur, hospitalisation partielle', 0, 0, 170.0, 210.0, 0.0, 0.0);

insert into CIM10 values
 ('S7200', 'Fracture fermée du col du fémur', 0),
 ('S7210', 'Fracture fermée du trochanter', 0),
 ('Z501', 'Autres thérapies physiques', 0),
 ('Z515', 'Soins palliatifs', 0),
 ('Z966', 'Présence d''implants articulaires orthopédiques', 0),
 ('Z7580', 'Personne adressée dans un autre établissement pour réalisation d''un acte', 0),
 ('I639', 'Infarctus cérébral, sans précision', 0),
 ('I10', 'Hypertension essentielle (primitive)', 0),
 ('E119', 'Diabète sucré de type 2, sans complication', 0),
 ('C509', 'Tumeur maligne du sein, sans précision', 1),
 ('N390', 'Infection des voies urinaires, siège non précisé', 1),
 ('J189', 'Pneumopathie, sans précision', 1),
 ('F03', 'Démence, sans précision', 1),
 ('R262', 'Difficulté à la marche, non classée ailleurs', 0);

insert into CSARR values
 ('AGR+047', 'Séance de rééducation de l''équilibre'),
 ('ALM+050', 'Séance d''entraînement à la marche'),
 ('ALQ+011', 'Évaluation initiale de la motricité'),
 ('ALR+146', 'Séance de rééducation analytique d''un membre'),
 ('ZZR+028', 'Séance de réentraînement à l''effort'),
 ('ZZQ+291', 'Bilan pluriprofessionnel');

insert into CCAM values
 ('ZFQP002', 'Bilan fonctionnel'),
 ('ALQP002', 'Évaluation des fonctions cognitives'),
 ('DKRP001', 'Épreuve d''effort'),
 ('GLQP001', 'Mesure du débit expiratoire de pointe');

insert into CodeRetour values
 (1, 'Numéro FINESS absent ou incorrect'),
 (2, 'Date de naissance absente ou incorrecte'),
 (3, 'Sexe absent ou incorrect'),
 (4, 'Morbidité principale absente ou incorrecte'),
 (5, 'Date d''entrée absente ou incorrecte');

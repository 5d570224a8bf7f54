--Séjours : Séjours sans GMT
select Sejour.FINESS, Sejour.Numero as 'N° séjour', Sejour.GME, count(*) as 'Nb RHS'
from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour
where {2} and Sejour.GMT = 0
group by Sejour.FINESS, Sejour.Numero, Sejour.GME

--Séjours : Séjours hors de la zone forfaitaire de leur GMT
select Sejour.FINESS, Sejour.Numero as 'N° séjour', Sejour.GMT, sum(RHS.NbJourPresent) as 'Journées', G.DZF, G.FZF
from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour inner join {0}.{1} G on Sejour.GMT=G.Code
where {2} and Sejour.TypeHospi = 1 and G.FZF > 0
group by Sejour.FINESS, Sejour.Numero, Sejour.GMT, G.DZF, G.FZF
having sum(RHS.NbJourPresent) not between G.DZF and G.FZF

--Diagnostics : Finalité principale absente de la CIM10
select RHS.FINESS, RHS.NumSejour as 'N° séjour', RHS.Annee, RHS.Semaine, RHS.FPP
from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour left outer join {0}.CIM10 C on RHS.FPP=C.Code
where {2} and C.Code is null

--Diagnostics : RHS sans diagnostic associé
select RHS.FINESS, RHS.NumSejour as 'N° séjour', RHS.Annee, RHS.Semaine, RHS.FPP, RHS.MMP
from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour
where {2} and RHS.ID not in (select RHS_ID from Diagnostic)

--Actes : RHS sans acte de rééducation
select RHS.FINESS, RHS.NumSejour as 'N° séjour', RHS.Annee, RHS.Semaine, RHS.NbJourPresent as 'Présence'
from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour
where {2} and RHS.ID not in (select RHS_ID from ActeCSARR) and RHS.ID not in (select RHS_ID from ActeCCAM)

--Actes : Actes CSARR absents du référentiel
select RHS.FINESS, RHS.NumSejour as 'N° séjour', RHS.Annee, RHS.Semaine, A.Code
from Sejour inner join RHS on Sejour.FINESS=RHS.FINESS and Sejour.Numero=RHS.NumSejour inner join ActeCSARR A on A.RHS_ID=RHS.ID left outer join {0}.CSARR R on A.Code=R.Code
where {2} and R.Code is null

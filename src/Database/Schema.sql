-- Schema and seed of the library's database (PostgreSQL: the stand-in for SQL Server that the
-- tests and the example use). Table and column names are the ones the entities map to.

CREATE TABLE "AccountDevice" (
    "Id" serial,
    "AccId" uuid NOT NULL,
    "AppId" text,
    "DeviceType" text,
    "Manufacturer" text,
    "Model" text,
    "OSVersion" text,
    "Token" text,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp NOT NULL,
    PRIMARY KEY ("Id")
);

CREATE TABLE "AccountDeviceLog" (
    "Id" serial,
    "AccId" uuid NOT NULL,
    "AppId" text,
    "DeviceType" text,
    "Manufacturer" text,
    "Model" text,
    "OSVersion" text,
    "Token" text,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp NOT NULL,
    PRIMARY KEY ("Id")
);

CREATE TABLE "AccountProfile" (
    "AccId" uuid NOT NULL,
    "Username" text,
    "Password" text,
    "FirstName" text,
    "LastName" text,
    "Email" text,
    "IsVerify" boolean,
    "Gender" text,
    "Birthday" timestamp,
    "MobileNo" text,
    "Address" text,
    "FacebookId" text,
    "LineId" text,
    "UserImg" text,
    "InsId" text,
    "AccountTypeId" integer NOT NULL,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("AccId")
);

CREATE TABLE "AppSecret" (
    "id" serial,
    "app_id" text,
    "user_key" text,
    "password" text,
    "user_secret" text,
    "isCreate" boolean NOT NULL,
    PRIMARY KEY ("id")
);

CREATE TABLE "CarBrand" (
    "BrandId" text NOT NULL,
    "BrandName" text,
    "Logo" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("BrandId")
);

CREATE TABLE "CargoCauseOfLoss" (
    "CauseId" text NOT NULL,
    "CauseName" text,
    "CauseNameEn" text,
    "CauseGroup" text,
    "Sort" integer,
    "IsActive" boolean,
    PRIMARY KEY ("CauseId")
);

CREATE TABLE "CargoClaimCauseOfLoss" (
    "Id" serial,
    "TaskId" text,
    "CauseId" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "CarInfo" (
    "CarId" serial,
    "AccId" uuid NOT NULL,
    "CarRegisFront" text,
    "CarRegisBack" text,
    "CarRegisProvinceCode" text,
    "CarBrandId" text,
    "CarModelId" text,
    "IsActive" boolean,
    "CreateDate" timestamp,
    "CreateBy" text,
    "UpdateDate" timestamp,
    "UpdateBy" text,
    PRIMARY KEY ("CarId")
);

CREATE TABLE "CarModel" (
    "CarModelId" text NOT NULL,
    "CarModelName" text,
    "CarBrandId" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("CarModelId")
);

CREATE TABLE "CarPolicy" (
    "CarId" integer NOT NULL,
    "PolicyInsId" text,
    "PolicyType" text,
    "PolicyCode" text,
    "PolicyStartdate" timestamp,
    "PolicyEnddate" timestamp,
    "OwnerFirstName" text,
    "OwnerLastName" text,
    "OwnerPhoneNumber" text,
    "CreateDate" timestamp,
    "CreateBy" text,
    "UpdateDate" timestamp,
    "UpdateBy" text,
    PRIMARY KEY ("CarId")
);

CREATE TABLE "Insurer" (
    "InsID" text NOT NULL,
    "InsName" text,
    "InsNameEn" text,
    "InsTel" text,
    "Logo" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp,
    "UpdateBy" text,
    PRIMARY KEY ("InsID")
);

CREATE TABLE "ConfigFeature" (
    "InsId" text NOT NULL,
    "FeatureDRY" boolean,
    "FeatureISP" boolean,
    "FeatureK4K" boolean,
    "FeatureLert" boolean,
    "FeatureRoadside" boolean,
    "FeatureLertK4K" boolean,
    "FeatureLertToCall" boolean,
    "LertToCallPhoneNumber" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("InsId")
);

CREATE TABLE "Province" (
    "ProvinceCode" text NOT NULL,
    "ProvinceName" text,
    "ProvinceNameEn" text,
    "ProvinceTitle" text,
    "GeoID" integer,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("ProvinceCode")
);

CREATE TABLE "CarType" (
    "CarTypeID" text NOT NULL,
    "CarTypeName" text,
    "Logo" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("CarTypeID")
);

CREATE TABLE "CauseOfLoss" (
    "CauseId" text NOT NULL,
    "CauseName" text,
    "CauseNameEn" text,
    "CauseGroup" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("CauseId")
);

CREATE TABLE "ClaimCauseOfLoss" (
    "Id" serial,
    "TaskId" text,
    "CauseId" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "ClaimItem" (
    "Id" serial,
    "TaskId" text,
    "ItemName" text,
    "ItemDesc" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "EmailConfig" (
    "Id" serial,
    "InsId" text,
    "TaskTypeId" text,
    "Emailconfig" text,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "MappingCarTaskBike" (
    "Id" serial,
    "AccId" uuid NOT NULL,
    "TaskId" text,
    "CarId" integer NOT NULL,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "PartyAtFault" (
    "PartyFaultId" integer NOT NULL,
    "PartyFaultName" text,
    "PartyFaultNameEn" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("PartyFaultId")
);

CREATE TABLE "PictureType" (
    "PictureTypeId" text NOT NULL,
    "PictureTypeName" text,
    "PictureTypeNameEn" text,
    "PictureGroup" text,
    "Sort" integer,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "UpdateDate" timestamp,
    PRIMARY KEY ("PictureTypeId")
);

CREATE TABLE "RequestK4KLog" (
    "TokenId" uuid NOT NULL,
    "AccId" uuid NOT NULL,
    "CarId" integer NOT NULL,
    "InsId" text,
    "DriverFirstName" text,
    "DriverLastName" text,
    "DriverNumber" text,
    "AccidentPlace" text,
    "Latitude" text,
    "Longitude" text,
    "PartyFaultId" integer,
    "MatchingToken" uuid,
    "MatchingDate" timestamp,
    "IsK4K" boolean,
    "IsAccept" boolean,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("TokenId")
);

CREATE TABLE "Running" (
    "Id" serial,
    "Running_type" integer NOT NULL,
    "Running_format" text,
    "Prefix" text,
    "RunningNo" integer NOT NULL,
    "LengthNumber" integer NOT NULL,
    "IsYear" boolean NOT NULL,
    "IsActive" boolean NOT NULL,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "Task" (
    "TaskId" text NOT NULL,
    "AccId" uuid NOT NULL,
    "TaskTypeId" text,
    "TaskProcessId" integer NOT NULL,
    "InsId" text,
    "AppId" uuid,
    "CarId" integer,
    "CarRegisFront" text,
    "CarRegisBack" text,
    "CarRegisProvinceCode" text,
    "CarBrandId" text,
    "CarModelId" text,
    "CarMile" text,
    "AccidentDate" timestamp,
    "AccidentPlace" text,
    "AccidentProvince" text,
    "AccidentDesc" text,
    "Latitude" text,
    "Longitude" text,
    "DriverFirstName" text,
    "DriverLastName" text,
    "DriverPhoneNumber" text,
    "PolicyCode" text,
    "PolicyStartdate" timestamp,
    "PolicyEnddate" timestamp,
    "PolicyFirstName" text,
    "PolicyLastName" text,
    "PolicyPhoneNumber" text,
    "Ref1" text,
    "Ref2" text,
    "PrefixRef2" text,
    "Note" text,
    "InsureRemark" text,
    "DamageConclusion" text,
    "IsUpload" boolean NOT NULL,
    "IsSendInsurance" boolean,
    "SendInsuranceMessage" text,
    "SendInsuranceError" text,
    "NoticeCode" text,
    "NoticeCodeDate" timestamp,
    "NoticeCodeBy" text,
    "DeductExcessMessage" text,
    "K4KOwnerRefId" uuid,
    "K4KPartyRefId" uuid,
    "K4KPartyFaultId" integer,
    "CreateDate" timestamp,
    "CreateBy" text,
    "UpdateDate" timestamp,
    "UpdateBy" text,
    PRIMARY KEY ("TaskId")
);

CREATE TABLE "TaskPicture" (
    "PictureId" bigserial,
    "TaskId" text,
    "PictureParentId" bigint,
    "PictureTypeId" text,
    "PictureName" text,
    "PicturePath" text,
    "PictureDesc" text,
    "DamageLevelCode" text,
    "PictureApprove" boolean,
    "PictureNotApprove" text,
    "PictureToken" text,
    "Sequence" integer,
    "Latitude" text,
    "Longitude" text,
    "IsActive" boolean,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("PictureId")
);

CREATE TABLE "TaskProcess" (
    "TaskProcessId" integer NOT NULL,
    "TaskProcessName" text,
    "TaskProcessNameEn" text,
    "TaskTypeId" text,
    "Sort" integer,
    "IsActive" boolean,
    PRIMARY KEY ("TaskProcessId")
);

CREATE TABLE "TaskType" (
    "TaskTypeId" text NOT NULL,
    "TaskTypeName" text,
    "Sort" integer,
    "IsActive" boolean,
    PRIMARY KEY ("TaskTypeId")
);

CREATE TABLE "TaskCargo" (
    "TaskId" text NOT NULL,
    "AccId" uuid NOT NULL,
    "TaskTypeId" text,
    "TaskProcessId" integer NOT NULL,
    "InsId" text,
    "AppId" uuid,
    "PolicyCode" text,
    "CarRegisTruck" text,
    "CarryProduct" text,
    "AccidentDate" timestamp,
    "AccidentPlace" text,
    "AccidentProvinceCode" text,
    "AccidentAmphurCode" text,
    "AccidentDistrictCode" text,
    "AccidentDesc" text,
    "AccidentDamage" text,
    "Latitude" text,
    "Longitude" text,
    "DriverFirstName" text,
    "DriverLastName" text,
    "DriverPhoneNumber" text,
    "InformerFirstName" text,
    "InformerLastName" text,
    "InformerPhoneNumber" text,
    "Note" text,
    "CreateDate" timestamp,
    "CreateBy" text,
    "UpdateDate" timestamp,
    "UpdateBy" text,
    PRIMARY KEY ("TaskId")
);

CREATE TABLE "TaskCargoProcessLog" (
    "Id" serial,
    "TaskId" text,
    "TaskProcessId" integer NOT NULL,
    "Latitude" text,
    "Longitude" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "TaskProcessLog" (
    "Id" serial,
    "TaskId" text,
    "TaskProcessId" integer NOT NULL,
    "Latitude" text,
    "Longitude" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "TemplateESlip" (
    "Id" serial,
    "InsId" text,
    "TaskTypeId" text,
    "NoticeTitle" text,
    "NoticeTitleEn" text,
    "DeDuctTitle" text,
    "DeDuctTitleEn" text,
    "DriverTitle" text,
    "DriverTitleEn" text,
    "InsuranceApprover" text,
    "InsuranceApproverEn" text,
    "MessageResponse" text,
    "MessageResponseEn" text,
    "Footer" text,
    "FooterEn" text,
    "CreateDate" timestamp NOT NULL,
    "CreateBy" text,
    "UpdateDate" timestamp NOT NULL,
    "UpdateBy" text,
    PRIMARY KEY ("Id")
);

CREATE TABLE "UserToken" (
    "TokenId" uuid NOT NULL,
    "AccId" uuid NOT NULL,
    "TokenType" text,
    "CreateDate" timestamp NOT NULL,
    "ExpireDate" timestamp,
    "IsUsed" boolean,
    PRIMARY KEY ("TokenId")
);

ALTER TABLE "AccountDevice" ADD FOREIGN KEY ("AccId") REFERENCES "AccountProfile" ("AccId");
ALTER TABLE "CarInfo" ADD FOREIGN KEY ("CarRegisProvinceCode") REFERENCES "Province" ("ProvinceCode");
ALTER TABLE "CarModel" ADD FOREIGN KEY ("CarBrandId") REFERENCES "CarBrand" ("BrandId");
ALTER TABLE "CarPolicy" ADD FOREIGN KEY ("CarId") REFERENCES "CarInfo" ("CarId");
ALTER TABLE "CarPolicy" ADD FOREIGN KEY ("PolicyInsId") REFERENCES "Insurer" ("InsID");
ALTER TABLE "CargoClaimCauseOfLoss" ADD FOREIGN KEY ("CauseId") REFERENCES "CargoCauseOfLoss" ("CauseId");
ALTER TABLE "CargoClaimCauseOfLoss" ADD FOREIGN KEY ("TaskId") REFERENCES "TaskCargo" ("TaskId");
ALTER TABLE "ClaimCauseOfLoss" ADD FOREIGN KEY ("CauseId") REFERENCES "CauseOfLoss" ("CauseId");
ALTER TABLE "ClaimCauseOfLoss" ADD FOREIGN KEY ("TaskId") REFERENCES "Task" ("TaskId");
ALTER TABLE "ClaimItem" ADD FOREIGN KEY ("TaskId") REFERENCES "Task" ("TaskId");
ALTER TABLE "ConfigFeature" ADD FOREIGN KEY ("InsId") REFERENCES "Insurer" ("InsID");
ALTER TABLE "MappingCarTaskBike" ADD FOREIGN KEY ("CarId") REFERENCES "CarInfo" ("CarId");
ALTER TABLE "RequestK4KLog" ADD FOREIGN KEY ("CarId") REFERENCES "CarInfo" ("CarId");
ALTER TABLE "Task" ADD FOREIGN KEY ("AccId") REFERENCES "AccountProfile" ("AccId");
ALTER TABLE "Task" ADD FOREIGN KEY ("CarId") REFERENCES "CarInfo" ("CarId");
ALTER TABLE "Task" ADD FOREIGN KEY ("CarRegisProvinceCode") REFERENCES "Province" ("ProvinceCode");
ALTER TABLE "Task" ADD FOREIGN KEY ("InsId") REFERENCES "Insurer" ("InsID");
ALTER TABLE "Task" ADD FOREIGN KEY ("K4KOwnerRefId") REFERENCES "RequestK4KLog" ("TokenId");
ALTER TABLE "Task" ADD FOREIGN KEY ("K4KPartyRefId") REFERENCES "RequestK4KLog" ("TokenId");
ALTER TABLE "Task" ADD FOREIGN KEY ("TaskTypeId") REFERENCES "TaskType" ("TaskTypeId");
ALTER TABLE "TaskCargo" ADD FOREIGN KEY ("InsId") REFERENCES "Insurer" ("InsID");
ALTER TABLE "TaskPicture" ADD FOREIGN KEY ("PictureParentId") REFERENCES "TaskPicture" ("PictureId");
ALTER TABLE "TaskPicture" ADD FOREIGN KEY ("PictureTypeId") REFERENCES "PictureType" ("PictureTypeId");


-- Distance in kilometres between two points (Haversine).
CREATE FUNCTION distance_km(lat1 double precision, lng1 double precision, lat2 double precision, lng2 double precision)
RETURNS double precision LANGUAGE sql IMMUTABLE AS $$
    SELECT 6371 * 2 * asin(sqrt(power(sin(radians(lat2 - lat1) / 2), 2)
        + cos(radians(lat1)) * cos(radians(lat2)) * power(sin(radians(lng2 - lng1) / 2), 2)))
$$;

-- Knock-for-knock requests within 1 km of the point that are not expired (20 minutes, as
-- RequestK4KLogLogic.GetRequestK4KLogNotExpireByAccId) and not yet matched.
CREATE FUNCTION "Proc_RequestK4K"(lat double precision, lng double precision)
RETURNS TABLE ("TokenId" uuid) LANGUAGE sql STABLE AS $$
    SELECT r."TokenId" FROM "RequestK4KLog" r
    WHERE r."IsK4K" IS NULL
      AND r."CreateDate" > localtimestamp - interval '20 minutes'
      AND distance_km(lat, lng, r."Latitude"::double precision, r."Longitude"::double precision) <= 1
$$;

-- The latest matched knock-for-knock request of the account within 1 km of the point.
CREATE FUNCTION "Proc_RequestK4KLasted"(lat double precision, lng double precision, "accId" uuid)
RETURNS TABLE ("TokenId" uuid) LANGUAGE sql STABLE AS $$
    SELECT r."TokenId" FROM "RequestK4KLog" r
    WHERE r."AccId" = "accId"
      AND r."IsK4K" = true
      AND distance_km(lat, lng, r."Latitude"::double precision, r."Longitude"::double precision) <= 1
    ORDER BY r."MatchingDate" DESC NULLS LAST, r."CreateDate" DESC
    LIMIT 1
$$;

-- Task ids: type 1, e.g. NA2612130001 for the first NA task of 13 December 2026.
INSERT INTO "Running" ("Running_type", "Running_format", "Prefix", "RunningNo", "LengthNumber", "IsYear", "IsActive", "UpdateDate", "UpdateBy")
VALUES (1, '[T][YY][MM][DD][N]', '', 0, 4, true, true, localtimestamp, 'System');

INSERT INTO "TaskType" ("TaskTypeId", "TaskTypeName", "Sort", "IsActive") VALUES
    ('K4K', 'Knock for knock', 1, true),
    ('NA', 'Non accident', 2, true),
    ('ISP', 'Inspection', 3, true),
    ('PROPERTY', 'Property', 4, true),
    ('CARGO', 'Cargo', 5, true);

INSERT INTO "TaskProcess" ("TaskProcessId", "TaskProcessName", "TaskProcessNameEn", "TaskTypeId", "Sort", "IsActive") VALUES
    (1005, 'รออนุมัติ', 'Waiting for approval', NULL, 1, true),
    (1006, 'แก้ไขข้อมูล', 'Edit task', NULL, 2, true),
    (1009, 'อนุมัติ', 'Approved', NULL, 3, true),
    (1010, 'ไม่อนุมัติ', 'Not approved', NULL, 4, true),
    (1011, 'ยกเลิก', 'Cancelled', NULL, 5, true),
    (1014, 'อนุมัติเบื้องต้น', 'Pre-approved', NULL, 6, true),
    (1015, 'อนุมัติรูปภาพ', 'Pictures approved', NULL, 7, true),
    (1020, 'โทรหาลูกค้า', 'Call customer', NULL, 8, true),
    (1021, 'ศูนย์รับแจ้ง', 'Call center', NULL, 9, true);

-- IN0045: the policy insurer LORRIRIAIntergrationLogic gives every car it adds.
INSERT INTO "Insurer" ("InsID", "InsName", "InsNameEn", "Sort", "IsActive", "CreateDate", "CreateBy") VALUES
    ('IN0066', 'เบลเทดอร์', 'BelteDor', 1, true, localtimestamp, 'System'),
    ('IN0045', 'ประกันพันธมิตร', 'Partner insurer', 2, true, localtimestamp, 'System');

INSERT INTO "TemplateESlip" ("InsId", "TaskTypeId", "NoticeTitle", "NoticeTitleEn", "MessageResponse", "MessageResponseEn", "CreateDate", "CreateBy", "UpdateDate", "UpdateBy") VALUES
    ('IN0066', 'K4K', 'เลขรับแจ้ง', 'Notice number', 'ได้รับข้อมูลแล้ว', 'Your claim has been received', localtimestamp, 'System', localtimestamp, 'System'),
    ('IN0066', 'NA', 'เลขรับแจ้ง', 'Notice number', 'ได้รับข้อมูลแล้ว', 'Your claim has been received', localtimestamp, 'System', localtimestamp, 'System');

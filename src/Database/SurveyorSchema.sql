-- Schema of the surveyor system's database (PostgreSQL, the stand-in for SQL Server).

CREATE TABLE "PK_Task" (
    "taskId" text NOT NULL,
    "taskTypeId" text,
    "taskProcessId" integer,
    "insId" text,
    "assignAccId" uuid,
    "carId" integer,
    "naId" integer,
    "ispId" integer,
    "AccidentDate" timestamp,
    "createDate" timestamp,
    "scheduleDate" timestamp,
    "scheduleLatitude" text,
    "scheduleLongitude" text,
    "schedulePlance" text,
    PRIMARY KEY ("taskId")
);

CREATE TABLE "PK_Account" (
    "acc_id" uuid NOT NULL,
    "first_name" text,
    "last_name" text,
    PRIMARY KEY ("acc_id")
);

CREATE TABLE "PK_CarInfo" (
    "carId" serial,
    "carRegis" text,
    "carRegisProvinceCode" text,
    "carBrandId" text,
    "carModelId" text,
    "carYear" integer,
    "policyNo" text,
    "policyOwner" text,
    "policyClaimNo" text,
    "policyInsurerId" text,
    "policyStartDate" timestamp,
    "policyEndDate" timestamp,
    PRIMARY KEY ("carId")
);

CREATE TABLE "PK_CarBrand" (
    "carBrandId" text NOT NULL,
    "carBrandName" text,
    "logo" text,
    PRIMARY KEY ("carBrandId")
);

CREATE TABLE "PK_CarModel" (
    "carModelId" text NOT NULL,
    "carModelName" text,
    PRIMARY KEY ("carModelId")
);

CREATE TABLE "PK_Province" (
    "provinceCode" text NOT NULL,
    "provinceName" text,
    "geoID" integer,
    PRIMARY KEY ("provinceCode")
);

CREATE TABLE "PK_Inspection" (
    "ispId" serial,
    "ispPolicyPerson" text,
    "ispVPolicyNo" text,
    PRIMARY KEY ("ispId")
);

CREATE TABLE "PK_Insurer" (
    "InsID" text NOT NULL,
    "InsName" text,
    "logo" text,
    PRIMARY KEY ("InsID")
);

CREATE TABLE "PK_Na" (
    "naId" serial,
    "naAccidentDetail" text,
    "resultCaseId" integer,
    PRIMARY KEY ("naId")
);

CREATE TABLE "PK_ResultCase" (
    "ResultCaseId" serial,
    "ResultCaseName" text,
    PRIMARY KEY ("ResultCaseId")
);

CREATE TABLE "PK_TaskPicture" (
    "PictureId" bigserial,
    "TaskId" text,
    "PictureParentId" bigint,
    "PictureTypeId" text,
    "PictureName" text,
    "PicturePath" text,
    "PictureDesc" text,
    "PictureToken" text,
    "PictureApprove" boolean,
    "PictureNotApprove" text,
    "DamageLevelCode" text,
    "Sequence" integer,
    "Latitude" text,
    "Longitude" text,
    "isActive" boolean,
    PRIMARY KEY ("PictureId")
);

CREATE TABLE "PK_PictureType" (
    "pictureTypeId" text NOT NULL,
    "pictureType" text,
    "sort" integer,
    PRIMARY KEY ("pictureTypeId")
);

CREATE TABLE "PK_TaskProcess" (
    "taskProcessId" serial,
    "taskProcessName" text,
    PRIMARY KEY ("taskProcessId")
);

CREATE TABLE "PK_TaskType" (
    "taskTypeId" text NOT NULL,
    "taskTypeName" text,
    "sort" integer,
    PRIMARY KEY ("taskTypeId")
);

CREATE TABLE "PK_SurveyorQRCodeTaskLog" (
    "Id" serial,
    "TaskGenerateCode" text,
    "TaskId" text,
    "CustomerAccId" uuid NOT NULL,
    "SurveyorAccId" uuid,
    PRIMARY KEY ("Id")
);

CREATE TABLE "PK_Company" (
    "comId" serial,
    "insId" text,
    PRIMARY KEY ("comId")
);

CREATE TABLE "PK_Department" (
    "depId" serial,
    "comId" integer NOT NULL,
    "prefixCode" text,
    "Email" text,
    PRIMARY KEY ("depId")
);

ALTER TABLE "PK_CarInfo" ADD FOREIGN KEY ("carBrandId") REFERENCES "PK_CarBrand" ("carBrandId");
ALTER TABLE "PK_CarInfo" ADD FOREIGN KEY ("carModelId") REFERENCES "PK_CarModel" ("carModelId");
ALTER TABLE "PK_CarInfo" ADD FOREIGN KEY ("carRegisProvinceCode") REFERENCES "PK_Province" ("provinceCode");
ALTER TABLE "PK_Na" ADD FOREIGN KEY ("resultCaseId") REFERENCES "PK_ResultCase" ("ResultCaseId");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("assignAccId") REFERENCES "PK_Account" ("acc_id");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("carId") REFERENCES "PK_CarInfo" ("carId");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("insId") REFERENCES "PK_Insurer" ("InsID");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("ispId") REFERENCES "PK_Inspection" ("ispId");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("naId") REFERENCES "PK_Na" ("naId");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("taskProcessId") REFERENCES "PK_TaskProcess" ("taskProcessId");
ALTER TABLE "PK_Task" ADD FOREIGN KEY ("taskTypeId") REFERENCES "PK_TaskType" ("taskTypeId");
ALTER TABLE "PK_TaskPicture" ADD FOREIGN KEY ("PictureTypeId") REFERENCES "PK_PictureType" ("pictureTypeId");
ALTER TABLE "PK_TaskPicture" ADD FOREIGN KEY ("TaskId") REFERENCES "PK_Task" ("taskId");

